/*
 * Animates a piece with DOTween. Grab enlarges it by 0.1 and then shakes it repeatedly while it is
 * held; the release variants shrink it back and finish with a shake. Only one tween is tracked in
 * tweener, and each entry point kills it first, so a new gesture stops a running scale or hold
 * loop. Every release ends by restoring initScale, which SetInitScale must capture after
 * the controller has set the piece's scale.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace LansaTo.JigsawGame
{
	public class PieceAnimator : MonoBehaviour
	{
		private Vector3 initScale;

		private Vector3 additionalScale = new Vector3(0.1f, 0.1f, 0.1f);

		private Tweener tweener;

		private float grabReleaseDuration = 0.5f;

		private float mismatchDuration = 0.5f;

		private bool isHolding;

		public void Start()
		{
			SetInitScale();
		}

		public void SetInitScale()
		{
			initScale = transform.localScale;
		}

		public void Grab()
		{
			isHolding = true;
			tweener.Kill();
			tweener = null;
			tweener = transform.DOScale(transform.localScale + additionalScale, grabReleaseDuration);
			tweener.OnComplete(Hold);
		}

		public void Hold()
		{
			tweener.Kill();
			tweener = null;
			// Shakes only around z, by up to 20 degrees. On completion it restarts while isHolding
			// is still true, so the shake loops until Release clears the flag or another call
			// kills the tween.
			tweener = transform.DOShakeRotation(mismatchDuration, new Vector3(0f, 0f, 20f), 10, 10f, false);
			tweener.OnComplete(() =>
			{
				if (isHolding)
				{
					tweener.Restart();
				}
			});
		}

		public void Release()
		{
			isHolding = false;
			tweener.Kill();
			tweener = null;
			tweener = transform.DOScale(transform.localScale - additionalScale, grabReleaseDuration).OnComplete(() =>
			{
				transform.localScale = initScale;
			});
		}

		public void ReleaseMatch(Action onFinish)
		{
			tweener.Kill();
			tweener = null;
			// Shrinks from the current scale, so a release during the grab shrinks from a partial
			// size; the final snap to initScale corrects any difference.
			tweener = transform.DOScale(transform.localScale - additionalScale, grabReleaseDuration);
			transform.DOShakeRotation(mismatchDuration, new Vector3(0f, 0f, 5f), 10, 90f, false).OnComplete(() =>
			{
				transform.localScale = initScale;
				transform.rotation = Quaternion.identity;
				onFinish?.Invoke();
			});
		}

		public void ReleaseMismatch()
		{
			tweener.Kill();
			tweener = null;
			tweener = transform.DOScale(initScale, grabReleaseDuration);
			tweener.OnComplete(() =>
			{
				transform.DOShakeRotation(mismatchDuration, new Vector3(0f, 0f, 20f), 10, 90f, false).OnComplete(() =>
				{
					transform.localScale = initScale;
					transform.rotation = Quaternion.identity;
				});
			});
		}

	}
}
