using UnityEngine;
using TouchScript.Gestures;

namespace LansaTo.PaintingGame {
    /// <summary>
    /// Responsible for managing a size button per object
    /// </summary>

    public class PencilSizeButtonController : MonoBehaviour {
        #region Serialized Attributes
        /// <summary>
        /// Must not stay None; Awake logs an error for that value.
        /// </summary>
        [SerializeField] PencilSizeController.Size mySize;
        /// <summary>
        /// Only sets the initial animator state; the size controller starts on Pencil regardless,
        /// so this should be ticked only on the Pencil button.
        /// </summary>
        [SerializeField] bool startPencil = false;

        #endregion

        #region Own Attributes
        //var for animator
        const string SELECTED_ANIMATOR_BOOL = "isSelected";

        //the size controller
        PencilSizeController controller;

        //p size button animator
        Animator animator;

        //self tap gesture
        TapGesture tapGesture;
        #endregion

        #region Built-in Methods

        /// <summary>
        /// Privatel method
        /// Awake called when the script instance is being loaded.
        /// </summary>
        void Awake() {
            // A None size would also reach the controller's error branch on every tap.
            if (mySize == PencilSizeController.Size.None) {
                Debug.LogErrorFormat("#PAINTING-GAME# The Size Button {0} is not properly set. Please set proper size at {0} object", this.transform.name);
            }
            //load the size controller (parent)
            controller = GetComponentInParent<PencilSizeController>();

            //subscribe to change size event
            controller.OnChanged += OnSizeChanged;

            //load animator
            animator = GetComponent<Animator>();

            //load and subscribe to tap gesture
            tapGesture = GetComponent<TapGesture>();
            // Handlers are never unsubscribed, so the controller and gesture must not outlive this
            // button.
            tapGesture.Tapped += TapHandler;


            //set start animator
            animator.SetBool(SELECTED_ANIMATOR_BOOL, startPencil);

        }

        #endregion

        #region Own Methods


        /// <summary>
        /// Private method
        /// Called to let the size button go to non-pressed animation
        /// </summary>
        void ChangeToNormal() {
            //just go to the non-pressed button animation ( the start one )
            animator.SetBool(SELECTED_ANIMATOR_BOOL, false);
        }

        /// <summary>
        /// Private method
        /// Called to let the size button go to pressed animation
        /// </summary>
        void ChangeToPressed() {
            animator.SetBool(SELECTED_ANIMATOR_BOOL, true);
        }

        #endregion

        #region Delegates
        /// <summary>
        /// Private Method
        /// Called on ChangeSize event from the controller
        /// </summary>
        /// <param name="size">new size</param>
        void OnSizeChanged(PencilSizeController.Size size) {
            //if the new size is not the same, let the button go to normal
            if (size != this.mySize) {
                // Every button hears every change, so all but the matching one drop back to
                // normal.
                ChangeToNormal();
                return; //escape
            }

            //if equal, go to pressed animation
            ChangeToPressed();
        }

        /// <summary>
        /// Private Method
        /// Called when the button is pressed
        /// </summary>
        void TapHandler(object sender, System.EventArgs e) {
            //own change animation
            ChangeToPressed();

            //inform the controller that this size has been changed
            controller.InformNewSize(mySize);
        }
        #endregion

    }
}
