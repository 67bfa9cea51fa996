/*
 * A click on this button sends its own sprite and its assigned picture value to the profile image
 * input, along with the toOverride flag. Button and Image must be on the same object, since Start
 * fetches both there.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePictureSelector : MonoBehaviour
{
    [SerializeField] public EvvaRo.Profile.Picture myPicture;
    [SerializeField]bool toOverride;
    [SerializeField] LoginInputImage profileImage;
    Button button;
    Image image;
    void Start()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        button.onClick.AddListener(SetValue);
    }
    
    private void SetValue()
    {
        profileImage.SetImage(image.sprite,myPicture, toOverride);
    }
}
