/*
 * Turns a UI button into a profile screen transition chosen by the Type set in the inspector.
 * Start hooks the button's click to OnClick and caches ProfileScreenFlow.Instance, so every click
 * goes through that flow after playing the button's sound. Editing a profile first passes through
 * the security panel unless the override flag is set. Quit sends the profiles, including those
 * marked for deletion, to the server and then goes to the main scene.
 */
using LansaTo.Network;
using EvvaRo;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ProfileButton : MonoBehaviour
{
    public enum Type : byte
    {
        None,
        ToFirstProfile,
        ToProfileCreation,
        ToProfilePicture,
        ToProfileConfirmation,
        ToProfileManager,
        ToProfileEdit,
        ToProfilePictureEdit,
        Quit
    }

    public Type myType = Type.None;

    /// <summary>
    /// When true, the edit transition skips the security question.
    /// </summary>
    private bool _overrideSecurity = false;

    private Button _button;

    private ProfileScreenFlow _manager;

    [SerializeField]
    private AudioClip _audioClip;

    private void OnEnable()
    {
        UserForm user = GameManagerSingleton.Instance.User;
    }

    // Start is called before the first frame update
    void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClick);
        _manager = ProfileScreenFlow.Instance;
    }

    private void OnClick()
    {
        SFXController.Instance.PlaySfx(_audioClip, 1.0f);
        switch (myType)
        {
            case Type.ToProfileCreation:
                _manager.ToProfileCreation();
                break;
            case Type.ToProfileEdit:
                if (_overrideSecurity)
                {
                    _manager.ToProfileEdit();
                    break;
                }
                // The edit screen opens only from the success callback; with no failure callback,
                // a wrong answer leaves the flow where it is.
                NotificationPanelController.Instance.DisplaySecurityPanel(() => _manager.ToProfileEdit());
                break;
            case Type.ToProfilePicture:
                _manager.ToProfilePicture();
                break;
            case Type.ToProfilePictureEdit:
                _manager.ToProfilePictureEdit();
                break;
            case Type.ToProfileConfirmation:
                _manager.ToProfileConfirmation();
                break;
            case Type.ToProfileManager:
                _manager.ToProfileManager();
                break;
            case Type.Quit:
                Quit();
                break;
            default:
                break;

        }
    }

    public void Quit()
    {
        SendProfiles();
        // The scene change is requested right after the sync starts, without waiting for its
        // callback.
        SceneNavigation.Instance.GoToMain();
    }

    private void SendProfiles()
    {
        UserForm user = GameManagerSingleton.Instance.User;

        // ToList makes a new list, so adding the pending deletions leaves user.Profiles unchanged.
        List<Profile> toSync = user.Profiles.ToList();
        toSync.AddRange(user.ProfilesToDelete);

        WebServices.Instance.UpdateUserProfiles(toSync, () =>
        {
            // Pending deletions are cleared inside the callback handed to UpdateUserProfiles, not
            // before the call.
            user.ProfilesToDelete.Clear();
        });
    }

}
