/*
 * Lists the user's profiles as selection buttons under content and rebuilds the list each time the
 * canvas is enabled or a profile is deleted. ButtonSettings instantiates or destroys buttons until
 * there is one per profile. It then binds each button to its profile, its index and the SetProfile
 * and DeleteProfile callbacks. SetProfile makes the chosen profile active and has each bound
 * button recheck its state. DeleteProfile moves a profile from Profiles to ProfilesToDelete, picks
 * a new active profile if needed and rebuilds the buttons at the end of the frame.
 */
using EvvaRo;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ProfileManagerCanvas : MonoBehaviour
{
    [SerializeField]
    private ProfileSelectionButton buttonProfile;

    private List<Profile> createdProfiles = new List<Profile>();

    private List<ProfileSelectionButton> profileButtons = new List<ProfileSelectionButton>();
    private const int spacing = 20;

    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button previousButton;

    [SerializeField]
    private RectTransform content;

    void OnEnable()
    {
        ButtonSettings();
    }

    private void OnDisable()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void ButtonSettings()
    {
        Debug.Log("#MARCOS# Setting Created Profiles' List");
        createdProfiles = GameManagerSingleton.Instance.User.Profiles;

        if (createdProfiles != null)
        {
            // For example, 2 buttons and 5 profiles instantiate 3 more. With 5 buttons and 2
            // profiles, the first 3 are destroyed and the remaining 2 are rebound from index 0.
            if (profileButtons.Count < createdProfiles.Count)
            {
                int missingButtons = createdProfiles.Count - profileButtons.Count;
                Debug.LogFormat("#MARCOS# {0} new buttons are needed", missingButtons);
                for (int i = 0; i < missingButtons; i++)
                {
                    ProfileSelectionButton buttonInstantiated = Instantiate(buttonProfile, content.transform.position, Quaternion.identity, content.transform);
                    profileButtons.Add(buttonInstantiated);
                }
            }
            else if (profileButtons.Count > createdProfiles.Count)
            {
                int overButtons = profileButtons.Count - createdProfiles.Count;
                Debug.LogFormat("#MARCOS# There are {0} extra buttons", overButtons);
                for (int i = 0; i < overButtons; i++)
                {
                    // Removing index 0 each time drops the oldest buttons; the survivors are all
                    // rebound below, so which ones remain makes no difference.
                    Destroy(profileButtons[0].gameObject);
                    profileButtons.RemoveAt(0);
                }
            }

            if (profileButtons.Count > 0)
            {
                for (int i = 0; i < createdProfiles.Count; i++)
                {
                    Debug.LogFormat("#MARCOS# Setting button {0} to {1}'s Profile", i, createdProfiles[i].Name);
                    // The index given here is what SetProfile and DeleteProfile later receive, so
                    // it must match the button's position in profileButtons.
                    profileButtons[i].SetButton(createdProfiles[i], SetProfile, DeleteProfile, i);
                }
            }
        }
    }

    public void SetProfile(int index)
    {
        // The index comes from the button, so it refers to the binding made by the most recent
        // ButtonSettings.
        GameManagerSingleton.Instance.User.ActiveProfile = profileButtons[index].profile;
        if (createdProfiles != null && profileButtons.Count > 0)
        {
            for (int i = 0; i < createdProfiles.Count; i++)
            {
                profileButtons[i].CheckStatus();
            }
        }
        Debug.LogFormat("#MARCOS# Set Active Profile to {0}", GameManagerSingleton.Instance.User.ActiveProfile);
    }

    public void DeleteProfile(int index)
    {
        ProfileSelectionButton selectionButton = profileButtons[index];
        Debug.LogFormat("#MARCOS# Deleting Profile {0}", selectionButton.profile);

        GameManagerSingleton.Instance.User.Profiles.Remove(selectionButton.profile);
        // The profile is flagged and kept in ProfilesToDelete, so the sync in
        // ProfileButton.SendProfiles still sends it.
        selectionButton.profile.Delete = true;
        GameManagerSingleton.Instance.User.ProfilesToDelete.Add(selectionButton.profile);
        if (selectionButton.profile == GameManagerSingleton.Instance.User.ActiveProfile)
        {
            // Deleting the active profile falls back to the first remaining one, or to null when
            // none remain.
            if (GameManagerSingleton.Instance.User.Profiles.Count > 0)
            {
                GameManagerSingleton.Instance.User.ActiveProfile = GameManagerSingleton.Instance.User.Profiles[0];
            }
            else
            {
                GameManagerSingleton.Instance.User.ActiveProfile = null;
            }
        }

        MainThreadDispatcher.StartEndOfFrame(() =>
        {
            // Adds a frame between buttons being deleted and the same buttons being re-created
            ButtonSettings();
        });
    }
}
