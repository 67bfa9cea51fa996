using System;
using System.Globalization;
using LansaTo.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// One text field of a form. Validate checks the typed text for its kind and, when it passes, writes it into the
/// account being entered (LoginManager.TempUser) or into the profile being created (LoginManager.newProfile) or,
/// with toOverride, edited (GameManagerSingleton.ProfileToEdit); an empty or wrong text shows the field's error sign.
/// </summary>
[RequireComponent(typeof(TMP_InputField))]
public class LoginInputField : MonoBehaviour
{
    public enum Type : byte
    {
        Email,
        Password,
        Name,
        Gender,
        Birthday,
        ProfileName,
        ProfileAge
    }

    public Type myType = Type.Email;

    [SerializeField] private bool toOverride;
    [SerializeField] private GameObject errorSign;

    private TMP_InputField Input => GetComponent<TMP_InputField>();

    /// <summary>
    /// Fills the field with a value already known (the profile being edited).
    /// </summary>
    public void PreviousSetup(string value)
    {
        Input.text = value;
    }

    public bool Validate()
    {
        var text = myType == Type.Password ? Input.text : Input.text.Trim();
        var valid = text.Length > 0 && Write(text);
        if (errorSign != null)
        {
            errorSign.SetActive(!valid);
        }
        return valid;
    }

    private bool Write(string text)
    {
        var user = LoginManager.Instance.TempUser;
        if (user.Information == null)
        {
            user.Information = new UserInformation("", "", "");
        }
        var profile = toOverride ? GameManagerSingleton.Instance.ProfileToEdit : LoginManager.Instance.newProfile;

        switch (myType)
        {
            case Type.Email:
                var at = text.IndexOf('@');
                if (at < 1 || text.LastIndexOf('.') < at + 2 || text.EndsWith(".") || text.Contains(" "))
                    return false;
                user.Email = text;
                return true;
            case Type.Password:
                // Six characters at least, as the account service asks.
                if (text.Length < 6)
                    return false;
                user.Password = text;
                return true;
            case Type.Name:
                user.Information.name = text;
                return true;
            case Type.Gender:
                user.Information.gender = text;
                return true;
            case Type.Birthday:
                if (!DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) || date > DateTime.Today)
                    return false;
                user.Information.birth_Day = date.Day;
                user.Information.birth_Month = date.Month;
                user.Information.birth_Year = date.Year;
                return true;
            case Type.ProfileName:
                profile.Name = text;
                return true;
            case Type.ProfileAge:
                if (!int.TryParse(text, out var age) || age < 0)
                    return false;
                profile.Age = age;
                return true;
        }
        return false;
    }
}
