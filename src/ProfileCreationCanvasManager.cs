/*
 * Profile form screen that pre-fills the name input, the age input (as text) and the picture input
 * from a given profile.
 */
using UnityEngine;

public class ProfileCreationCanvasManager : FormCanvasManager
{
    [SerializeField] LoginInputField nameInput;  
    [SerializeField] LoginInputField ageInput;
    [SerializeField] LoginInputImage image;
    
    public void SetupInput(EvvaRo.Profile profile)
    {
        nameInput.PreviousSetup(profile.Name);
        ageInput.PreviousSetup(profile.Age.ToString());
        image.PresetImage(profile.ProfileSprite,profile.PictureEnum);
    }
}
