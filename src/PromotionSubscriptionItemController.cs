/*
 * Controls one subscription choice in the promotion panel. It fetches the PurchaseItem for its
 * serialized subscription option and shows the item's name and prices. It marks the chosen item by
 * making its button non-interactable. A click selects the item and raises OnClick so the panel can
 * deselect the previous choice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PromotionSubscriptionItemController : MonoBehaviour
{
    public event Action<PromotionSubscriptionItemController> OnClick;

    public PurchaseItem Item { get; private set; }

    public bool IsInitialized => Item?.Product != null;

    private PromotionSubscriptionItemView _view;
    private PromotionLocalStoreNaming _scrollView;
    private Button _button;

    [SerializeField] private SubscriptionOption _type;
    [SerializeField] private GameObject subscriptionEula;


    public void Setup()
    {
        // The item is fetched once; after that Setup does nothing, so the prices shown are those
        // of the first fetch.
        if (Item != null)
        {
            return;
        }
        
        Item = PurchaseHandler.Instance.GetItem(_type);

        UpdateTexts();
    }

    private void UpdateTexts()
    {
        if (Item == null)
        {
            return;
        }

        _view.SetDuration(Item.Name);
        _view.SetIntroductoryPriceText(Item.IntroductoryPrice);
        _view.SetPrice(Item.Price);
        _scrollView.Setup(Item.Price);
    }

    private void SetupView()
    {
        if (_view != null)
        {
            return;
        }

        _view = GetComponent<PromotionSubscriptionItemView>();

        // Both components are looked up on the first call; once _view is set, the method returns
        // at once.
        if (_scrollView != null)
        {
            return;
        }
        
        _scrollView = subscriptionEula.GetComponent<PromotionLocalStoreNaming>();

    }

    private void SetupButton()
    {
        if (_button != null)
        {
            return;
        }

        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClickHandler);
    }

    public void Deselect()
    {
        SetupButton();
        SetupView();

        _button.interactable = true;
        // Selection follows the button state: the non-interactable button is the selected one.
        _view.SetSelection(!_button.interactable);
    }

    public void Select()
    {
        SetupButton();
        SetupView();

        _button.interactable = false;
        _view.SetSelection(!_button.interactable);
    }
    
    public void UpdateScrollViewText()
    {
        if (Item == null)
        {
            return;
        }
        
        _scrollView.UpdateText(Item.Price, Item.iOSId);
    }

    private void OnClickHandler()
    {
        Select();
        OnClick?.Invoke(this);
    }
}
