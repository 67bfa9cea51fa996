/*
 * Hides the icon's Image while this object is pressed and shows it again on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ImageComponentDisable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private GameObject _icon;
    
    public void OnPointerDown(PointerEventData e)
    {
        HideIcon();
    }

    public void OnPointerUp(PointerEventData e)
    {
        ShowIcon();
    }

    private void HideIcon()
    {
        // The Image is fetched on every press and release, so _icon must carry one.
        _icon.GetComponent<UnityEngine.UI.Image>().enabled = false;
    }
    
    private void ShowIcon()
    {
        _icon.GetComponent<UnityEngine.UI.Image>().enabled = true;
    }

}
