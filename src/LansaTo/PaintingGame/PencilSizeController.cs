/*
 * Keeps the selected drawing size and applies it to the shared MousePainter brush scale.
 * InformNewSize, called by the size buttons or by Settings, sets mySize and the brush scale for
 * Pencil, Brush or Atomic, and logs an error for None. OnChanged is then raised in every case,
 * with the requested size even when it was rejected, so each subscribing button can show itself as
 * pressed or normal.
 */
using UnityEngine;
using Es.InkPainter.Sample;

namespace LansaTo.PaintingGame {
    ///<summary>
    ///Is responsible for managing all pencil sizes
    ///</summary>
    public class PencilSizeController : MonoBehaviour {

        #region Own attributes

        /// <summary>
        /// Brush scales for the three sizes, from the smallest (pencil) to the largest (atomic).
        /// </summary>
        const float PENCIL_SIZE = 0.035f;
        const float BRUSH_SIZE = 0.055f;
        const float ATOMIC_BRUSH_SIZE = 0.085f;
        public Size mySize;
        #endregion

        public enum Size : byte {
            None = 0,
            Pencil,
            Brush,
            Atomic
        }

        public delegate void ChangedSize(Size size);

        public event ChangedSize OnChanged;

        /// <summary>
        /// Sets the pencil scale without raising OnChanged, so buttons keep the state set from
        /// their startPencil flag.
        /// </summary>
        private void Start() {
            mySize = Size.Pencil;
            MousePainter.Instance.brush.Scale = PENCIL_SIZE;
        }

        #region Own methods

        public void Settings() {
            InformNewSize(Size.Pencil);
        }

        public void InformNewSize(Size size) {
            switch (size) {
                case Size.Pencil:
                    mySize = size;
                    MousePainter.Instance.brush.Scale = PENCIL_SIZE;
                    break;

                case Size.Brush:
                    mySize = size;
                    MousePainter.Instance.brush.Scale = BRUSH_SIZE;

                    break;
                case Size.Atomic:
                    mySize = size;
                    MousePainter.Instance.brush.Scale = ATOMIC_BRUSH_SIZE;

                    break;
                case Size.None:
                default:
                    Debug.LogError("#PAINTING-GAME# The Size Button pressed is not properly set. Please set proper size at Size Button object");
                    break;
            }

            if (OnChanged != null) {
                OnChanged(size);
            }
        }




        #endregion

        #region Setters and Getters

        public Size GetSize => mySize;

        #endregion
    }
}
