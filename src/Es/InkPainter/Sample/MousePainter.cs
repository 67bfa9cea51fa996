/*
 * The painting game's painter. While the mouse button (or a finger) is down, every frame casts a
 * ray from the pointer through the main camera and paints, or erases when erase is set, on the
 * InkCanvas it hits, using the hit method chosen in the inspector. The game's buttons change its
 * brush colour and size and its erase flag through the shared instance.
 */
using UnityEngine;

namespace Es.InkPainter.Sample
{
	public class MousePainter : Singleton<MousePainter>
	{
		public Brush brush = new Brush();
		[SerializeField]
		private UseMethodType useMethodType;
		public bool erase;

		protected override void ConfigureClass()
		{
		}

		void Update()
		{
			if (Input.GetMouseButton(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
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
		enum UseMethodType : byte
		{
			RaycastHitInfo,
			WorldPoint,
			NearestSurfacePoint,
			DirectUV
		}
	}
}
