/*
 * Taps on this object's TapGesture switch painting on and off. While it is on, every frame casts a
 * ray from the mouse position through the main camera and paints or erases on any InkCanvas it
 * hits, using the hit method chosen in the inspector. The static erase flag picks paint or erase
 * for every instance at once.
 */
using TouchScript.Gestures;
using UnityEngine;

namespace Es.InkPainter.Sample
{
	public class TouchPainter : MonoBehaviour
	{
		[SerializeField]
		private Brush brush;
		[SerializeField]
		private UseMethodType useMethodType;
		// We use this flag as a part of simple reproduction of maskmode.
		public static bool erase;
		[SerializeField]
		private bool isPressed = false;
		[SerializeField]
		private TapGesture tapGesture;

        private void Awake()
        {
            // Awake always replaces the inspector value with the TapGesture on this same object;
            // if there is none, subscribing on the next line throws a NullReferenceException.
            tapGesture = this.GetComponent<TapGesture>();
            tapGesture.Tapped += TapHandler;
        }

        private void TapHandler (object sender, System.EventArgs e)
        {
	        // Each tap flips the state, so one tap starts continuous painting and the next stops
	        // it; holding or lifting a finger has no effect.
	        isPressed = !isPressed;
        }

        void Update()
		{
			if (isPressed)
			{
				PaintAtPointer(brush, useMethodType, erase);
			}
		}

		/// <summary>
		/// Paints, or erases, on the InkCanvas under the mouse position; MousePainter paints the same way.
		/// </summary>
		internal static void PaintAtPointer(Brush brush, UseMethodType useMethodType, bool erase)
		{
			{
				// Step1. Get Raycast to 3D-object.
				//*We recommend you create Layer for ink and set up it.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Starts true, so a ray that misses or hits an object without an InkCanvas logs
				// nothing; only a false result from an InkCanvas call is reported.
				bool success = true;
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					InkCanvas ink = hit.transform.GetComponent<InkCanvas>();
					if (ink != null)
					{
						switch (useMethodType)
						{
							case UseMethodType.RaycastHitInfo:
								success = erase == false ? ink.Paint(brush, hit) : ink.Erase(brush, hit);
								break;
							case UseMethodType.WorldPoint:
								success = erase == false ? ink.Paint(brush, hit.point) : ink.Erase(brush, hit.point);
								break;
							case UseMethodType.NearestSurfacePoint:
								success = erase == false ? ink.PaintNearestTriangleSurface(brush, hit.point) : ink.EraseNearestTriangleSurface(brush, hit.point);
								break;
							case UseMethodType.DirectUV:
								// Unity fills RaycastHit.textureCoord only for MeshCollider hits,
								// so with any other collider the UV painted here would not match
								// the surface.
								if (!(hit.collider is MeshCollider))
									Debug.LogWarning("Raycast may be unexpected if you do not use MeshCollider.");
								success = erase == false ? ink.PaintUVDirect(brush, hit.textureCoord) : ink.EraseUVDirect(brush, hit.textureCoord);
								break;
						}
					}
				}

				if (success == false)
					Debug.LogError("Failed to paint.");
			}
		}

		[System.Serializable]
		internal enum UseMethodType : byte
		{
			RaycastHitInfo,
			WorldPoint,
			NearestSurfacePoint,
			DirectUV
		}
	}

}
