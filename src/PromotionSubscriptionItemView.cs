/*
 * Displays a subscription option's duration, price and optional introductory price, and shows
 * selection by swapping the image's sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PromotionSubscriptionItemView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _planDurationText;
    [SerializeField] private TextMeshProUGUI _planPriceText;
    [SerializeField] private TextMeshProUGUI _introductoryPriceText;
    [SerializeField] private Image _image;
    [SerializeField] private Sprite _selectedSprite;

    public void SetDuration(string text)
    {
        _planDurationText.text = text;
    }

    public void SetPrice(string text)
    {
        _planPriceText.text = text;
    }

    public void SetIntroductoryPriceText(string text)
    {
        // A null or empty introductory price hides its label instead of showing blank text.
        _introductoryPriceText.gameObject.SetActive(!string.IsNullOrEmpty(text));
        _introductoryPriceText.text = text;
    }

    public void SetSelection(bool isSelected)
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        // Setting overrideSprite to null shows the image's own sprite again.
        _image.overrideSprite = isSelected ? _selectedSprite : null;
    }
}
