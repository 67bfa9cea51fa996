/*
 * Drives the profile screens as a scene singleton. It picks the first screen in Start, forwards
 * each transition to ProfileCanvasManager and handles confirming an edited or newly created
 * profile. Start opens the profile manager when the user has any profile or an active one, and
 * otherwise the first-profile screen. A new profile lives in LoginManager's newProfile from
 * ToProfileCreation until ToProfileManager clears it. On confirmation it becomes the only active
 * profile, is added to the user and is synced. The user form is saved to player prefs each time
 * this component is disabled.
 */
using LansaTo.Network;
using EvvaRo;
using System.Collections.Generic;
using UnityEngine;

public class ProfileScreenFlow : ScreenFlow
{
    public static ProfileScreenFlow Instance;

    public List<Profile> ProfilesToDelete = new List<Profile>();

    public ProfileCanvasManager canvasManager;

    private void Awake()
    {
        // A second instance destroys its whole GameObject, so ProfileButton's cached Instance
        // stays the first one.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
    private void OnEnable()
    {
        ProfilesToDelete = GameManagerSingleton.Instance.User.Profiles;
    }

    private void OnDisable()
    {
        GameManagerSingleton.Instance.SavePlayerPrefsUserForm();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (GameManagerSingleton.Instance.User.Profiles.Count > 0 || GameManagerSingleton.Instance.User.ActiveProfile != null)
        {
            Debug.Log("#MARCOS# User already has profiles");
            ToProfileManager();
        }
        else
        {
            Debug.Log("#MARCOS# User has not created any profiles");
            ToFirstProfile();
        }
    }

    public void ToFirstProfile()
    {
        if (canvasManager != null)
        {
            canvasManager.ToFirstProfile();
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }

    public void ToProfileCreation()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfileCreation();
            // An unfinished new profile survives a trip back to the creation screen; only
            // ToProfileManager discards it.
            if (LoginManager.Instance.newProfile == null)
            {
                LoginManager.Instance.newProfile = new Profile();
            }
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }
    public void ToProfileEdit()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfileEdit();
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }

    public void ToProfilePicture()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfilePicture();
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }

    public void ToProfilePictureEdit()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfilePictureEdit();
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }

    public void ToProfileConfirmation()
    {
        if (canvasManager.InProfileEditCanvas)
        {
            Debug.LogFormat("#MARCOS# Profile To Edit updated {0}", GameManagerSingleton.Instance.ProfileToEdit);
            // The edited profile is made active before validation, so it stays active even when
            // the form fails.
            GameManagerSingleton.Instance.User.ActiveProfile = GameManagerSingleton.Instance.ProfileToEdit;
            if (canvasManager.ToProfileConfirmation())
            {
                // ToProfileManager is handed to the popup as its action, and the sync starts right
                // after the popup is shown.
                NotificationPanelController.Instance.DisplayPopupError(L10N.Get("editedProfileSucessfull_message"), ToProfileManager);
                WebServices.Instance.UpdateUserProfiles();
            }
        }
        else if (LoginManager.Instance.newProfile != null)
        {
            if (canvasManager.ToProfileConfirmation())
            {
                LoginManager.Instance.newProfile.Active = true;
                UserForm user = GameManagerSingleton.Instance.User;
                // Every other profile is set inactive, leaving the new one as the only profile
                // with Active set.
                foreach (var profile in user.Profiles)
                {
                    if (profile != LoginManager.Instance.newProfile)
                    {
                        profile.Active = false;
                    }
                }
                user.Profiles.Add(LoginManager.Instance.newProfile);
                Debug.LogFormat("#MARCOS# Added new profile {0}", LoginManager.Instance.newProfile);
                user.ActiveProfile = LoginManager.Instance.newProfile;
                WebServices.Instance.UpdateUserProfiles();
                NotificationPanelController.Instance.DisplayPopupError(L10N.Get("registerProfileSucessfull_message"), ToProfileManager);
            }
        }
        else
        {
            Debug.Log("#MARCOS# New Profile is null");
        }

    }
    public void ToProfileManager()
    {
        // Clearing newProfile here discards any half-filled profile, so the next ToProfileCreation
        // starts from a new one.
        LoginManager.Instance.newProfile = null;
        if (canvasManager != null)
        {
            canvasManager.ToProfileManager();
        }
        else
        {
            Debug.LogError("#MARCOS# CanvasManager is not set");
        }
    }
}
