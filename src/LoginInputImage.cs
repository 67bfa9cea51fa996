using LansaTo.Network;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The avatar of a profile form. PresetImage shows a profile's current picture; SetImage shows a chosen one and
/// stores it in the profile being created (LoginManager.newProfile) or, with toOverride, edited (ProfileToEdit).
/// </summary>
[RequireComponent(typeof(Image))]
public class LoginInputImage : MonoBehaviour
{
    public void PresetImage(Sprite sprite, EvvaRo.Profile.Picture picture)
    {
        GetComponent<Image>().sprite = sprite;
    }

    public void SetImage(Sprite sprite, EvvaRo.Profile.Picture picture, bool toOverride)
    {
        GetComponent<Image>().sprite = sprite;

        var profile = toOverride ? GameManagerSingleton.Instance.ProfileToEdit : LoginManager.Instance.newProfile;
        profile.PictureEnum = picture;
        profile.ProfileSprite = sprite;
    }
}
