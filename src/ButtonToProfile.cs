/*
 * Profile button that shows the active profile's picture. A click goes to profile management when
 * a user exists, shows the security panel leading to registration when HasLogin is set, and
 * otherwise assigns a new UserForm. The picture is set in Start and can be refreshed by calling
 * SetButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonToProfile : MonoBehaviour
{
    [SerializeField]
    private Image profileImage;

    [SerializeField]
    private Image profileImagePressed;

    [SerializeField]
    private List<Sprite> sprites;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);

        // Without a user or active profile, both images keep their serialized sprites.
        if (GameManagerSingleton.Instance.User != null && GameManagerSingleton.Instance.User.ActiveProfile != null)
        {
            SetButton(GameManagerSingleton.Instance.User.ActiveProfile);
        }
    }

    void OnClick()
    {
        if (GameManagerSingleton.Instance.User != null)
            SceneNavigation.Instance.GoToProfileManger();
        else if (GameManagerSingleton.Instance.HasLogin)
            NotificationPanelController.Instance.DisplaySecurityPanel(
                () => SceneNavigation.Instance.GoToRegister(false));
        else
            GameManagerSingleton.Instance.User = new UserForm();
    }

    public void SetButton(EvvaRo.Profile profile)
    {
        if (profile != null)
        {
            // Picture maps to sprite index Cat 0, Hippo 1, Rabbit 2, Pig 3, Bird 4, Hamster 5,
            // Monkey 6, Dog 7, Fun 8, so the list needs nine sprites in that order; any other
            // value leaves the sprite unchanged.
            switch (profile.PictureEnum)
            {
                case EvvaRo.Profile.Picture.Cat:
                    profileImage.sprite = sprites[0];
                    break;
                case EvvaRo.Profile.Picture.Hippo:
                    //Hippo
                    profileImage.sprite = sprites[1];
                    break;
                case EvvaRo.Profile.Picture.Rabbit:
                    //Rabbit
                    profileImage.sprite = sprites[2];
                    break;
                case EvvaRo.Profile.Picture.Pig:
                    //Pig
                    profileImage.sprite = sprites[3];
                    break;
                case EvvaRo.Profile.Picture.Bird:
                    profileImage.sprite = sprites[4];
                    break;
                case EvvaRo.Profile.Picture.Hamster:
                    //Hamster
                    profileImage.sprite = sprites[5];
                    break;
                case EvvaRo.Profile.Picture.Monkey:
                    //Monkey
                    profileImage.sprite = sprites[6];
                    break;
                case EvvaRo.Profile.Picture.Dog:
                    profileImage.sprite = sprites[7];
                    break;
                case EvvaRo.Profile.Picture.Fun:
                    profileImage.sprite = sprites[8];
                    break;
            }
            // The pressed image mirrors the normal one even when no case matched.
            profileImagePressed.sprite = profileImage.sprite;
        }
    }
}
