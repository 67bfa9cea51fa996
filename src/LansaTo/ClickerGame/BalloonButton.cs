/*
 * Gives a balloon button a random sprite pair each time it is enabled, and reports taps through
 * OnClicked, passing itself. mySprites is read as consecutive pairs, with the even index first,
 * and the chosen pair is exposed as firstSprite and secondSprite for the click handler.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;
using System.Collections.Generic;

namespace LansaTo.ClickerGame
{
	public class BalloonButton : MonoBehaviour
	{
		[SerializeField]
		public List<Sprite> mySprites = new List<Sprite>();

		[HideInInspector]
		private SpriteRenderer spriteRenderer;

		public delegate void ClickEvent(BalloonButton button);

		public ClickEvent OnClicked;

		public Sprite firstSprite;
		public Sprite secondSprite;

		private int index = 0;

		private TapGesture tapGesture;

		private void Awake()
		{
			tapGesture = GetComponent<TapGesture>();

			tapGesture.Tapped += TapHandler;
		}

		private void OnEnable()
		{
			if (spriteRenderer == null)
				spriteRenderer = GetComponent<SpriteRenderer>();

			SetMySprite();
		}

		private void Start()
		{
		}

		/// <summary>
		/// Integer Random.Range excludes the upper bound, so index is at most Count-2 and, being
		/// even, always starts a full pair; with 4 sprites it is 0 or 2.
		/// </summary>
		private void SetMySprite()
		{
			if (mySprites.Count > 2)
			{
				index = UnityEngine.Random.Range(0, mySprites.Count - 1);

				while (index % 2 != 0)
				{
					index = UnityEngine.Random.Range(0, mySprites.Count - 1);
				}
			}
			else
			{
				// With two sprites or fewer, the first pair is always used.
				index = 0;
			}

			spriteRenderer.sprite = mySprites[index];
			firstSprite = mySprites[index];
			secondSprite = mySprites[index + 1];
		}

		private void TapHandler(object sender, EventArgs e)
		{
			if (OnClicked != null)
				OnClicked(this);
		}
	}
}
