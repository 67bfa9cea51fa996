/*
 * Fills a TextMeshPro template with the store name and the plan price. "$" becomes the platform
 * store name and "#" becomes the lowercased price. Any "r$" is then put back to "R$".
 */
using UnityEngine;
using TMPro;


[RequireComponent(typeof(TextMeshProUGUI))]
public class PromotionLocalStoreNaming : MonoBehaviour
{
    /// <summary>
    /// Only the first call acts, because later calls find _storeName already set. It caches the
    /// label's original text as the template that UpdateText reuses.
    /// </summary>
    public void Setup(string price)
    {
        _planPriceText = price;
        if (string.IsNullOrEmpty(_storeName))
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _storeName = "iTunes";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                _storeName = "Google";
            }
            else
            {
                _storeName = "da loja de aplicativos";
            }
            _originalText = GetComponent<TextMeshProUGUI>().text;
            string tempString = _originalText;

            // The order matters. "$" is replaced before the price goes in, so the price's own "$"
            // survives. Example: "Assine por # na $" with price "R$ 9,90" becomes "Assine por r$
            // 9,90 na Google", and then "Assine por R$ 9,90 na Google".
            tempString = tempString.Replace("$", _storeName);
            tempString = tempString.Replace("#", _planPriceText.ToLower());
            tempString = tempString.Replace("r$", "R$");

            GetComponent<TextMeshProUGUI>().SetText(tempString);
        }
    }

    /// <summary>
    /// This builds from the template cached by Setup, so Setup must run first or the template is
    /// empty.
    /// </summary>
    public void UpdateText(string price, string itemId = "")
    {
        string tempString = _originalText;
        tempString = tempString.Replace("$", _storeName);
        tempString = tempString.Replace("#", price.ToLower());
        tempString = tempString.Replace("r$", "R$");
        // For this one item id, the free-trial phrase is removed from the text.
        if (itemId == "com.melvodor.lansato.assinatura.pipoca") 
        {
            tempString = tempString.Replace("após o período grátis de 7 dias", "");
        }
        GetComponent<TextMeshProUGUI>().SetText(tempString);
    }
    private string _storeName = string.Empty;
    private string _planPriceText = string.Empty;
    private string _originalText = "";
}
