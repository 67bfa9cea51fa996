/*
 * The painting game's painter. While the mouse button (or a finger) is down, every frame casts a
 * ray from the pointer through the main camera and paints, or erases when erase is set, on the
 * InkCanvas it hits, using the hit method chosen in the inspector, as TouchPainter does. The
 * game's buttons change its brush colour and size and its erase flag through the shared instance.
 */
using UnityEngine;

namespace Es.InkPainter.Sample
{
	public class MousePainter : Singleton<MousePainter>
	{
		public Brush brush = new Brush();
		[SerializeField]
		private TouchPainter.UseMethodType useMethodType;
		public bool erase;

		protected override void ConfigureClass()
		{
		}

		void Update()
		{
			if (Input.GetMouseButton(0))
			{
				TouchPainter.PaintAtPointer(brush, useMethodType, erase);
			}
		}
	}
}
