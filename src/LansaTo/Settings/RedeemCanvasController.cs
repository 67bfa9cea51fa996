/*
 * Controls the gift code redeem popup. Each edit of the input field runs VerifyCode. VerifyCode
 * asks ExternalWebServices to verify a code only when it is exactly ten characters long, and
 * otherwise disables and greys the redeem button. RedeemCode locks the field while the code is
 * activated and unlocks it when either callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaTo.Network;

namespace LansaTo.Settings
{
    public class RedeemCanvasController : MonoBehaviour
    {
        [SerializeField] private Canvas _redeemCanvas;
        int _redeemLenght = 10;

        [SerializeField] private InputField _inputField;
        [SerializeField] private Button _redeemButton;

        private void OnEnable()
        {
            // The listener is added on enable and removed on disable, so input is not checked
            // while the popup is disabled.
            _inputField.onValueChanged.AddListener(VerifyCode);
        }

        private void OnDisable()
        {
            _inputField.onValueChanged.RemoveListener(VerifyCode);
        }

        void Start()
        {
            // Starts with the button disabled and greyed out.
            VerifyCode(string.Empty);
        }

        private void VerifyCode(string value)
        {
            if (value.Length == _redeemLenght)
            {
                ExternalWebServices.Instance.VerifyGiftCard(value,
                () =>
                {
                    _redeemButton.interactable = true;
                    _redeemButton.image.color = _activeColor;
                }, () =>
                {
                    // A failed check disables the button but leaves its color unchanged.
                    _redeemButton.interactable = false;
                }); ;

                return;
            }
            _redeemButton.interactable = false;
            _redeemButton.image.color = _inactiveColor;
        }

        public void RedeemCode()
        {
            _inputField.interactable = false;
            ExternalWebServices.Instance.ActivateGiftCard(_inputField.text,
            () =>
            {
                _inputField.interactable = true;
            }, () =>
            {
                _inputField.interactable = true;
            });
        }

        public void CloseRedeemPopup()
        {
            _inputField.text = string.Empty;
            _redeemCanvas.gameObject.SetActive(false);
        }

        /// <summary>
        /// Active is an opaque blue and inactive an opaque light grey.
        /// </summary>
        private Color _activeColor = new Color(0f, 0.59f, 0.89f, 1);
        private Color _inactiveColor = new Color(0.7f, 0.7f, 0.7f, 1);
    }
}
