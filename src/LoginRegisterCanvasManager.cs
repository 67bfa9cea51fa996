using System;
using LansaTo.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// Switches the canvases of the login scene by enabling one and disabling the rest (the picture canvas keeps the
/// profile creation canvas visible underneath), and checks the forms: each To...Confirmation validates the form
/// on its canvas.
/// </summary>
public class LoginRegisterCanvasManager : MonoBehaviour
{
    /// <summary>
    /// The guest path is open to adults only.
    /// </summary>
    private const int AdultAge = 18;

    [SerializeField] private Canvas loginRegisterCanvas;
    [SerializeField] private Canvas registerCanvas;
    [SerializeField] private Canvas ageConfirmCanvas;
    [SerializeField] private Canvas recoverPasswordCanvas;
    [SerializeField] private Canvas loginCanvas;
    [SerializeField] private Canvas firstProfileCanvas;
    [SerializeField] private Canvas profileCreationCanvas;
    [SerializeField] private Canvas profilePictureCanvas;

    private void Show(Canvas shown, Canvas kept = null)
    {
        foreach (var canvas in new[] { loginRegisterCanvas, registerCanvas, ageConfirmCanvas, recoverPasswordCanvas, loginCanvas,
                     firstProfileCanvas, profileCreationCanvas, profilePictureCanvas })
        {
            if (canvas != null && canvas != kept)
            {
                canvas.gameObject.SetActive(canvas == shown);
            }
        }
    }

    private static bool Validate(Canvas form) => form.GetComponent<FormCanvasManager>().ValidateAll();

    public void ToLoginRegister() => Show(loginRegisterCanvas);

    public void ToRegister() => Show(registerCanvas);

    public void ToAgeConfirm() => Show(ageConfirmCanvas);

    public void FromAgeConfirm() => Show(loginRegisterCanvas);

    public void ToRecoverPassword() => Show(recoverPasswordCanvas);

    public void ToLogin(bool clearInputs)
    {
        Show(loginCanvas);
        if (clearInputs)
        {
            foreach (var input in loginCanvas.GetComponentsInChildren<TMP_InputField>(true))
            {
                input.text = "";
            }
        }
    }

    public void ToFirstProfile() => Show(firstProfileCanvas);

    public void ToProfileCreation() => Show(profileCreationCanvas);

    public void ToProfilePicture() => Show(profilePictureCanvas, profileCreationCanvas);

    public bool ToRegisterConfirmation() => Validate(registerCanvas);

    public bool ToLoginConfirmation() => Validate(loginCanvas);

    public bool ToRecoverPasswordConfirmation() => Validate(recoverPasswordCanvas);

    public bool ToProfileConfirmation() => Validate(profileCreationCanvas);

    /// <summary>
    /// The birthday typed on the age canvas must be valid and at least AdultAge years ago.
    /// </summary>
    public bool AgeConfirmConfirmation()
    {
        if (!Validate(ageConfirmCanvas))
            return false;

        var information = LoginManager.Instance.TempUser.Information;
        return new DateTime(information.birth_Year, information.birth_Month, information.birth_Day).AddYears(AdultAge) <= DateTime.Today;
    }
}
