/*
 * Sets up Unity IAP with one subscription product for each SubscriptionOption, builds PurchaseItem
 * views of those products and runs purchases through a server check. BuySubscription stores a
 * success and a failure callback and starts the store purchase. The store then calls
 * ProcessPurchase or OnPurchaseFailed, which call the stored pair. ProcessPurchase sends the
 * receipt to WebServices, confirms the pending purchase once the receipt is accepted, asks the
 * server whether the subscription is authorized, and saves that answer as the user's
 * PremiumAccount before calling back. The callbacks live in shared fields, so each new
 * BuySubscription replaces the pair an unfinished purchase would call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvvaRo;
using LansaTo.Network;
using UnityEngine;
using UnityEngine.Purchasing;

public enum SubscriptionOption
{
    Monthly,
    Yearly
}

/// <summary>
/// One subscription plan with its store product and texts.
/// </summary>
public class PurchaseItem
{
    public SubscriptionOption Option;
    public Product Product;
    public string Name;
    public string Price;
    public string IntroductoryPrice;
    public string iOSId;
}

/// <summary>
/// Wraps the store: initializes the subscription products, buys a plan, sends the receipt to the
/// server and, once the server confirms the subscription, marks the user premium and raises
/// onSubscriptionChange.
/// </summary>
public class PurchaseHandler : Singleton<PurchaseHandler>, IStoreListener
{
    private const string ProductIdPrefix = "com.melvodor.lansato.assinatura.";

    /// <summary>
    /// GetItem reads this table with the indexer, so an option added to the enum without a name
    /// here throws KeyNotFoundException there.
    /// </summary>
    private static readonly Dictionary<SubscriptionOption, string> PlanNames = new Dictionary<SubscriptionOption, string>
    {
        { SubscriptionOption.Monthly, "Mensal" },
        { SubscriptionOption.Yearly, "Anual" }
    };

    public event Action onSubscriptionChange;

    private IStoreController _storeController;
    private bool _isInitializing;
    private Action _onPurchaseSuccess;
    private Action _onPurchaseFailure;

    /// <summary>
    /// True only on iOS, after the store has initialized, when at least one product carries a
    /// receipt.
    /// </summary>
    public bool HasAppleSubscription =>
        Application.platform == RuntimePlatform.IPhonePlayer && _storeController != null && _storeController.products.all.Any(p => p.hasReceipt);

    protected override void ConfigureClass()
    {
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        // Blocks a second start while one runs or after success; both OnInitialized and
        // OnInitializeFailed clear _isInitializing, so after a failure a later call can try again.
        if (_storeController != null || _isInitializing)
        {
            return;
        }

        _isInitializing = true;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (SubscriptionOption option in Enum.GetValues(typeof(SubscriptionOption)))
        {
            builder.AddProduct(ProductId(option), ProductType.Subscription);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public PurchaseItem GetItem(SubscriptionOption option)
    {
        // Null while the store is not initialized or when it has no product with this id; the
        // caller then gets null.
        var product = _storeController?.products.WithID(ProductId(option));

        if (product == null)
        {
            return null;
        }

        // IntroductoryPrice is always left empty, and iOSId holds the store product id on every
        // platform.
        return new PurchaseItem
        {
            Option = option,
            Product = product,
            Name = PlanNames[option],
            Price = product.metadata.localizedPriceString,
            IntroductoryPrice = string.Empty,
            iOSId = product.definition.id
        };
    }

    public void BuySubscription(PurchaseItem item, Action onSuccess, Action onFailure)
    {
        // Fails at once and leaves any stored callbacks untouched.
        if (_storeController == null || item?.Product == null)
        {
            onFailure?.Invoke();
            return;
        }

        // Replaces any earlier pair; the outcome arrives later through ProcessPurchase or
        // OnPurchaseFailed.
        _onPurchaseSuccess = onSuccess;
        _onPurchaseFailure = onFailure;
        _storeController.InitiatePurchase(item.Product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _isInitializing = false;
        _storeController = controller;
        Debug.Log("#IAP# Store initialized");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        _isInitializing = false;
        Debug.LogError("#IAP# Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        var product = purchaseEvent.purchasedProduct;

        // The transaction is confirmed only after the server accepts the receipt, so a failed
        // SendReceipt leaves it pending in the store.
        WebServices.Instance.SendReceipt(product.definition.id, product.receipt, () =>
        {
            _storeController.ConfirmPendingPurchase(product);

            WebServices.Instance.CheckSubscription(onSuccess: authorized =>
            {
                // The flag takes the server's answer, true or false, and is saved before either
                // callback runs.
                GameManagerSingleton.Instance.User.PremiumAccount = authorized;
                GameManagerSingleton.Instance.SavePlayerPrefsUserForm();

                if (authorized)
                {
                    _onPurchaseSuccess?.Invoke();
                    onSubscriptionChange?.Invoke();
                }
                else
                {
                    _onPurchaseFailure?.Invoke();
                }
            }, onFailure: response => _onPurchaseFailure?.Invoke());
        }, response => _onPurchaseFailure?.Invoke());

        // Pending keeps the store transaction open until ConfirmPendingPurchase is called in the
        // receipt callback above.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("#IAP# Purchase failed: " + failureReason);
        _onPurchaseFailure?.Invoke();
    }

    /// <summary>
    /// Product id is the prefix plus the lowercased option name; Monthly gives the prefix followed
    /// by "monthly".
    /// </summary>
    private static string ProductId(SubscriptionOption option)
    {
        return ProductIdPrefix + option.ToString().ToLower();
    }
}
