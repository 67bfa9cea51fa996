using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanelConfig : MonoBehaviour
{
        private void Awake()
        {
            // Cache the label texts once; the getters below refill them if they are read before
            // Awake runs.
            confirmButtonText = confirmButton.GetComponentInChildren<TextMeshProUGUI>();
            cancelButtonText = cancelButton.GetComponentInChildren<TextMeshProUGUI>();
        }

        /// <summary>
        /// Only one back-button handler is hooked: cancel when the cancel button is shown,
        /// otherwise confirm. The choice is read at enable time.
        /// </summary>
        private void OnEnable()
        {
            if (CancelButton.gameObject.activeSelf)
                BackButtonInput.OnBackButtonDown += OnCancelBackButtonPressed;
            else
                BackButtonInput.OnBackButtonDown += OnConfirmBackButtonPressed;
        }


        /// <summary>
        /// The back button plays the same sound as a tap on cancel. The sound component is looked
        /// up once and cached, and it may be absent.
        /// </summary>
        private void OnCancelBackButtonPressed()
        {
            if (_cancelSound == null)
                _cancelSound = cancelButton.GetComponent<PlaySoundWithButton>();
            _cancelSound?.PlaySound();
            OnCancel();
        }

        /// <summary>
        /// Same as the cancel path, but it plays the confirm button's sound and runs OnConfirm.
        /// </summary>
        private void OnConfirmBackButtonPressed()
        {
            if (_confirmSound == null)
                _confirmSound = confirmButton.GetComponent<PlaySoundWithButton>();
            _confirmSound?.PlaySound();
            OnConfirm();
        }

        /// <summary>
        /// Which handler is removed depends on the cancel button's state now, so toggle that button
        /// only while the panel is disabled, or the handler added in OnEnable stays subscribed.
        /// </summary>
        private void OnDisable()
        {
            if (CancelButton.gameObject.activeSelf)
                BackButtonInput.OnBackButtonDown -= OnCancelBackButtonPressed;
            else
                BackButtonInput.OnBackButtonDown -= OnConfirmBackButtonPressed;
        }

        public Action OnSuccess;
        public Action OnFailed;
        public Action<bool> OnToggle;

        [SerializeField] private Sprite noInternetImage;
        [SerializeField] private Sprite warningImage;
        [SerializeField] private Sprite defaultErrorImage;

        [SerializeField] private Image errorIcon;

        [SerializeField] private TextMeshProUGUI instructions;
        [SerializeField] private Toggle optionalToggle;

        [SerializeField] private Button confirmButton;
        private TextMeshProUGUI confirmButtonText;

        [SerializeField] private Button cancelButton;
        private TextMeshProUGUI cancelButtonText;
        private PlaySoundWithButton _cancelSound;
        private PlaySoundWithButton _confirmSound;

        public TextMeshProUGUI Instructions { get { return instructions; } }

        /// <summary>
        /// Lazy lookup, so callers can set the text before this panel's Awake has run.
        /// </summary>
        public TextMeshProUGUI ConfirmationButtonText
        {
            get
            {
                if (confirmButtonText == null)
                    confirmButtonText = confirmButton.GetComponentInChildren<TextMeshProUGUI>();

                return confirmButtonText;
            }
        }

        public Button CancelButton { get { return cancelButton; } }

        /// <summary>
        /// Lazy lookup for the same reason as ConfirmationButtonText.
        /// </summary>
        public TextMeshProUGUI CancelButtonText
        {
            get
            {
                if (cancelButtonText == null)
                    cancelButtonText = cancelButton.GetComponentInChildren<TextMeshProUGUI>();

                return cancelButtonText;
            }
        }

        /// <summary>
        /// OnSuccess fires first. The toggle value is reported only when the toggle is visible,
        /// which SetType allows only for UnallowedMobileData.
        /// </summary>
        public void OnConfirm()
        {
            // Read before OnSuccess, which hides the panel. activeInHierarchy is false if any
            // parent is inactive, not only the toggle itself.
            bool toggleShown = optionalToggle.gameObject.activeInHierarchy;
            OnSuccess?.Invoke();

            if (toggleShown)
            {
                OnToggle?.Invoke(optionalToggle.isOn);
            }
        }


        public void OnCancel()
        {
            OnFailed?.Invoke();
        }

        /// <summary>
        /// Picks the icon and toggle visibility together. Any unlisted value returns and leaves
        /// both as they were.
        /// </summary>
        public void SetType(ErrorPanel.Type myType = ErrorPanel.Type.None)
        {
            switch (myType)
            {
                case ErrorPanel.Type.NoInternet:
                    errorIcon.sprite = noInternetImage;
                    optionalToggle.gameObject.SetActive(false);
                    break;
                // This is the only kind that shows the optional toggle.
                case ErrorPanel.Type.UnallowedMobileData:
                    errorIcon.sprite = warningImage;
                    optionalToggle.gameObject.SetActive(true);
                    break;
                case ErrorPanel.Type.Warning:
                case ErrorPanel.Type.PaymentInUse:
                    errorIcon.sprite = warningImage;
                    optionalToggle.gameObject.SetActive(false);
                    break;
                case ErrorPanel.Type.NeedInternet:
                    errorIcon.sprite = noInternetImage;
                    optionalToggle.gameObject.SetActive(false);
                    break;
                // None, the default argument, shares the generic error icon.
                case ErrorPanel.Type.None:
                case ErrorPanel.Type.Error:
                case ErrorPanel.Type.TryAgainLater:
                    errorIcon.sprite = defaultErrorImage;
                    optionalToggle.gameObject.SetActive(false);
                    break;
                default:
                    return;
            }
        }
}
