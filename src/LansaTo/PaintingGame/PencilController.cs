/*
 * Makes a particle system follow the pointer and emit while the mouse button is held and the
 * DrawEmitterControl allows it. FixedUpdate moves the object to the pointer, 10 units in front of
 * the main camera, and stops emission when the jump exceeds 3 units. Update starts emission on a
 * press and stops it on release or when drawing is not allowed. Size and colour calls change the
 * particle main module. The eraser swap saves the start colour and paints white until it is
 * restored.
 */
using UnityEngine;

namespace LansaTo.PaintingGame {

    public class PencilController : MonoBehaviour {
        #region Serialized Attributes

        #endregion

        #region Attributes

        private Color previousColor;

        private ParticleSystem pSystem;
        private ParticleSystem.MainModule pSystemMainModule;
        private DrawEmitterControl emitterControl;

        #endregion

        #region Monobehaviours

        void Awake() {
            pSystem = GetComponentInChildren<ParticleSystem>();
            pSystemMainModule = pSystem.main;
            emitterControl = GetComponent<DrawEmitterControl>();
        }

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {
            Draw();
        }

        private void FixedUpdate() {
            MovelPencil();
        }

        #endregion

        #region Own Methods

        public void MovelPencil() {
            if (emitterControl != null) {
                // A z of 10 is the distance from the camera at which the screen point is
                // converted.
                Vector3 touch = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10.0f));
                // A move longer than 3 units stops emission, and Draw only restarts it on a fresh
                // press.
                if (Vector3.Distance(touch, this.transform.position) > 3) {
                    pSystem.Stop();
                }
                this.transform.position = touch;  

            }
        }

        private void Draw() {
            if (emitterControl.isAble && !Input.GetMouseButtonUp(0)) {
                if (Input.GetMouseButtonDown(0)) {
                    if (pSystem != null) {
                        pSystem.Play();
                    }
                }

            } else {
                if (pSystem != null) {
                    pSystem.Stop();
                }
            }
        }

        public void StopDrawing() {
            pSystem.Stop();
        }

        public void ClearDrawing() {
            pSystem.Clear();
        }

        public void ChangeSize(float size) {
            pSystemMainModule.startSize = size;
        }

        public void ChangeColor(Color color) {
            pSystemMainModule.startColor = color;
        }

        public void TransformPencilOnEraser() {
            previousColor = pSystemMainModule.startColor.color;
            pSystemMainModule.startColor = Color.white;
        }

        public void TransformEraserOnPencil() {
            pSystemMainModule.startColor = previousColor;
        }

        #endregion
    }
}
