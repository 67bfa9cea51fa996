/*
 * Makes one jigsaw piece draggable. When a drag starts, the piece is lifted and drawn above the
 * others; on release it looks under its centre for a collider with its own tag. If one is found,
 * the piece snaps into that slot and locks itself; if not, it plays the mismatch animation and
 * sound. Touching a limiter cancels the drag and pushes the piece back inside the board. Reset
 * undoes the lock and the UV changes so the pooled piece can be reused.
 */
using TouchScript.Gestures;
using UnityEngine;

namespace LansaTo.JigsawGame
{
	public class Piece : MonoBehaviour
	{
		private const string LIMITER_UP = "LimiterUP";
		private const string LIMITER_DOWN = "LimiterDOWN";
		private const string LIMITER_LEFT = "LimiterLEFT";
		private const string LIMITER_RIGHT = "LimiterRIGHT";

		public TransformGesture transformGesture;

		public AudioClip rightSound;
		public AudioClip wrongSound;

		public Renderer pieceRenderer;

		private MaterialPropertyBlock defaultPropertyBlock;

		public MeshFilter meshFilter;

		private Mesh defaultMesh;

		/// <summary>
		/// UVs of the mesh as first loaded; Reset writes them back into both UV channels.
		/// </summary>
		private Vector2[] defaultUv;

		public PieceAnimator animator;

		private Collider2D myCollider;

		/// <summary>
		/// Slot found at the last release; cleared in OnEnable and on every miss.
		/// </summary>
		private Collider2D currentCollider;

		private AudioSource source;

		/// <summary>
		/// Caches the components and the untouched UVs before BuildPieces rewrites them.
		/// </summary>
		private void Awake()
		{
			meshFilter = GetComponent<MeshFilter>();
			defaultMesh = meshFilter.mesh;
			defaultUv = defaultMesh.uv;
			source = GetComponent<AudioSource>();
			pieceRenderer = GetComponent<Renderer>();
			defaultPropertyBlock = new MaterialPropertyBlock();
			pieceRenderer.GetPropertyBlock(defaultPropertyBlock);
			animator = GetComponent<PieceAnimator>();
			myCollider = GetComponent<Collider2D>();
		}

		private void OnEnable()
		{
			// Sorting order is 1 at rest, 2 while dragged and 0 once placed, so a dragged piece
			// draws over resting ones and placed pieces sit beneath both.
			pieceRenderer.sortingOrder = 1;
			currentCollider = null;

			// Subscribed on enable and removed on disable, so hidden pooled pieces receive no
			// gesture events.
			transformGesture.TransformStarted += TransformBegan;
			transformGesture.TransformCompleted += TransformCompleted;
		}

		private void OnDisable()
		{
			transformGesture.TransformStarted -= TransformBegan;
			transformGesture.TransformCompleted -= TransformCompleted;
		}

		private void TransformBegan(object sender, System.EventArgs e)
		{
			animator.Grab();
			pieceRenderer.sortingOrder = 2;
		}

		private void TransformCompleted(object sender, System.EventArgs e)
		{
			pieceRenderer.sortingOrder = 1;

			// A radius of 0.01 means the piece's centre must lie inside the slot's collider. The
			// piece's own collider is also hit and is skipped by the transform check below.
			Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 0.01f);

			if (colliders.Length > 0)
			{
				// If several colliders match, the last one in the array is kept.
				foreach (Collider2D otherCollider in colliders)
				{
					if (otherCollider.CompareTag(gameObject.tag) && otherCollider.transform != transform)
					{
						currentCollider = otherCollider;
					}
				}

				if (currentCollider != null && currentCollider.gameObject.CompareTag(gameObject.tag))
				{
					// Disabling the gesture and both colliders locks the piece in place and stops
					// the slot from matching any other piece.
					transformGesture.enabled = false;

					Vector3 newPosition = currentCollider.gameObject.transform.position;
					newPosition.z -= 0.1f;
					transform.position = newPosition;
					currentCollider.enabled = false;
					myCollider.enabled = false;

					source.PlayOneShot(rightSound, 0.5f);

					animator.ReleaseMatch(() =>
					{
						// The piece drops to order 0 only after the match animation ends.
						pieceRenderer.sortingOrder = 0;
					});
				}
				else
				{
					currentCollider = null;
					animator.ReleaseMismatch();
					source.PlayOneShot(wrongSound, 1f);
				}
			}
			else
			{
				currentCollider = null;
				animator.ReleaseMismatch();
				source.PlayOneShot(wrongSound, 1f);
			}
		}

		public void Configure()
		{
			animator.SetInitScale();
		}

		public void Reset()
		{
			transformGesture.enabled = true;
			myCollider.enabled = true;

			// Edits the same mesh instance whose UVs BuildPieces changed.
			meshFilter.mesh.uv = defaultUv;
			meshFilter.mesh.uv2 = defaultUv;
		}

		/// <summary>
		/// Each limiter cancels the drag and nudges the piece back: 0.75 vertically for the top and
		/// bottom limiters, and 0.1 sideways for the left and right ones.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.CompareTag(LIMITER_UP))
			{
				transformGesture.Cancel();
				transform.position = new Vector2(transform.position.x, transform.position.y - 0.75f);

				if (animator != null)
					animator.Release();
			}

			if (other.gameObject.CompareTag(LIMITER_DOWN))
			{
				transformGesture.Cancel();
				transform.position = new Vector2(transform.position.x, transform.position.y + 0.75f);

				if (animator != null)
					animator.Release();
			}

			if (other.gameObject.CompareTag(LIMITER_LEFT))
			{
				transformGesture.Cancel();
				transform.position = new Vector2(transform.position.x + 0.1f, transform.position.y);

				if (animator != null)
					animator.Release();
			}

			if (other.gameObject.CompareTag(LIMITER_RIGHT))
			{
				transformGesture.Cancel();
				transform.position = new Vector2(transform.position.x - 0.1f, transform.position.y);

				if (animator != null)
					animator.Release();
			}
		}
	}
}
