/*
 * Binds one profile to a row of the profile picker. SetButton fills in the name, age and avatar
 * and wires the select, edit and delete buttons. A click on the row makes its profile the user's
 * active one. CheckStatus then draws the row at full color when it holds the active profile and
 * dims it otherwise. The active profile and the profile to edit are shared through
 * GameManagerSingleton.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ProfileSelectionButton : MonoBehaviour
{
	[SerializeField]
	private Image profileImage = null;

	[SerializeField]
	private Text profileName = null;

	[SerializeField]
	private Text profileAge = null;

	[SerializeField]
	private List<Sprite> sprites = null;

	[HideInInspector]
	public EvvaRo.Profile profile = null;

	[HideInInspector]
	public Button button = null;
	public Button editButton = null;
	public Button deleteButton = null;

	private int index;

	/// <summary>
	/// A row not yet given a profile by SetButton holds an empty one; a row already bound keeps its
	/// profile, since the manager binds the rows before they are enabled. The click handler is added
	/// again on every enable.
	/// </summary>
	private void OnEnable()
	{
		if (profile == null) profile = new EvvaRo.Profile();

		if (button == null)
		{
			button = GetComponent<Button>();
		}

		button.onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		var currentUser = GameManagerSingleton.Instance.User;
		// The old active profile is cleared before the clicked one is marked, so the two flags
		// don't both stay set.
		if (currentUser.ActiveProfile != null) {
			currentUser.ActiveProfile.Active = false;
		}

		this.profile.Active = true;
		currentUser.ActiveProfile = profile;
	}

	public void SetButton(EvvaRo.Profile _profile, Action<int> selectProfile, Action<int> deleteProfile, int _index)
	{
		if (_profile != null)
		{
			if (button == null)
			{
				button = GetComponent<Button>();
			}

			button.onClick.RemoveListener(() => { if (selectProfile != null) selectProfile(index); });
			deleteButton.onClick.RemoveAllListeners();
			editButton.onClick.RemoveListener(() =>
			{
				GameManagerSingleton.Instance.ProfileToEdit = _profile;
			});

			// Add new Listeners
			index = _index;
			// The lambdas read the field index when clicked, so a later SetButton call changes the
			// index they pass.
			button.onClick.AddListener(() => { if (selectProfile != null) selectProfile(index); });

			deleteButton.onClick.AddListener(() =>
			{
				// Deletion waits for the security panel's confirmation, and the erase message is
				// shown just before deleteProfile runs.
				NotificationPanelController.Instance.DisplaySecurityPanel(() =>
				{
					if (deleteProfile != null)
					{
                        NotificationPanelController.Instance.DisplayPopupError(L10N.Get("eraseProfile_message"));
						deleteProfile(index);
					}
				});
			});

			editButton.onClick.AddListener(() =>
			{
				GameManagerSingleton.Instance.ProfileToEdit = _profile;
			});

			profile = _profile;

			// Ages below 1, such as 0, leave the age label blank; otherwise the age, e.g. 5, fills
			// the localized age_information format.
			if (profile.Age < 1)
			{
				profileAge.text = string.Empty;
			}
			else
			{
				profileAge.text = string.Format(L10N.Get("age_information"), profile.Age);
			}

			profileName.text = profile.Name;

			// Picture values map to fixed slots, Cat at 0 through Fun at 8, so the sprites list
			// needs nine entries in this order; any other value keeps the current sprite.
			switch (profile.PictureEnum) {
				case EvvaRo.Profile.Picture.Cat:
					profileImage.sprite = sprites[0];
					break;

				case EvvaRo.Profile.Picture.Hippo:
					profileImage.sprite = sprites[1];
					break;

				case EvvaRo.Profile.Picture.Rabbit:
					profileImage.sprite = sprites[2];
					break;

				case EvvaRo.Profile.Picture.Pig:
					profileImage.sprite = sprites[3];
					break;

				case EvvaRo.Profile.Picture.Bird:
					profileImage.sprite = sprites[4];
					break;

				case EvvaRo.Profile.Picture.Hamster:
					profileImage.sprite = sprites[5];
					break;

				case EvvaRo.Profile.Picture.Monkey:
					profileImage.sprite = sprites[6];
					break;

				case EvvaRo.Profile.Picture.Dog:
					profileImage.sprite = sprites[7];
					break;

				case EvvaRo.Profile.Picture.Fun:
					profileImage.sprite = sprites[8];
					break;
			}

			if (profile.ProfileSprite == null) {
				profile.ProfileSprite = profileImage.sprite;
			}
			CheckStatus();
		}
	}

	/// <summary>
	/// With no active profile, the first row to run this claims it, so that row shows at full color
	/// and the rest are dimmed.
	/// </summary>
	public void CheckStatus()
	{
		if (GameManagerSingleton.Instance.User.ActiveProfile == null)
		{
			GameManagerSingleton.Instance.User.ActiveProfile = profile;
		}

		if (GameManagerSingleton.Instance.User.ActiveProfile.Equals(profile))
		{
			profileImage.color = Color.white;
		}
		else
		{
			profileImage.color = new Color(0.6f, 0.6f, 0.6f, 0.3f);
		}
	}
}
