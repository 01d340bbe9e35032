/*
 * Drives in-app purchases through Unity Purchasing: InitPurchase registers four consumable product
 * ids and starts initialization, whose success stores the controller, hooks Apple deferred
 * purchases and runs the caller's callback, while failure toasts and retries with the same
 * builder. OnPurchaseClicked remembers the item, shows loading and starts a 20-second timeout
 * before asking the store to buy. On Apple platforms the finished purchase's receipt is posted to
 * the server, and on success diamonds equal to the item's value are granted. currentItem is the
 * only link from the click to the later receipt, so the grant uses whichever item was clicked
 * last.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using telteNia;
using LitJson;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Backing field for the lazy Instance lookup.
    /// </summary>
    public static PurchaseManager _instance = null;
    private IStoreController controller;                                            // The Unity Purchasing system.
    private ConfigurationBuilder builder;

    /// <summary>
    /// Finds or creates a GameObject named "Singleton" and reuses or adds the component on it, so
    /// repeated calls return the same component; the object is kept across scene loads only when it
    /// is created here.
    /// </summary>
    public static PurchaseManager Instance
    {
        get
        {
            if (null == _instance)
            {
                var parent = GameObject.Find("Singleton");
                if (null == parent)
                {
                    parent = new GameObject("Singleton");
                    DontDestroyOnLoad(parent);
                }

                _instance = parent.GetComponent<PurchaseManager>();
                if (null == _instance)
                {
                    _instance = parent.AddComponent<PurchaseManager>();
                }
            }

            return _instance;
        }
    }

    void Start()
    {

    }
    
    /// <summary>
    /// Holds the same controller as the field above; both are set in OnInitialized.
    /// </summary>
    private IStoreController m_Controller;                          // The Unity Purchasing system.
    private IAppleExtensions m_AppleExtensions;                     // The store-specific Purchasing subsystems.
    private ItemModel currentItem;
    private Action OnInitializedAction;
    /// <summary>
    /// Must be called, and must succeed, before OnPurchaseClicked, which calls InitiatePurchase on
    /// the stored controller. The builder is kept so OnInitializeFailed can retry with it.
    /// </summary>
    public void InitPurchase(Action OnInitializedAction)
    {
        this.OnInitializedAction = OnInitializedAction;
        var module = StandardPurchasingModule.Instance ();
        builder = ConfigurationBuilder.Instance (module);
        builder.AddProduct ("901", ProductType.Consumable);
        builder.AddProduct ("902", ProductType.Consumable);
        builder.AddProduct ("903", ProductType.Consumable);
        builder.AddProduct ("904", ProductType.Consumable);
        UnityPurchasing.Initialize (this, builder);
    }
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        m_Controller = controller;

        // Apple specific
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        // The caller's callback runs last, after both controller fields and the deferred listener
        // are set.
        OnInitializedAction();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        AlertViewManager.CloseLoading();
        AlertViewManager.ShowToast (SingletonTemplate<LanguageManager>.Instance.Get (94), "Canvas");
        // Retries at once with the same builder, so a lasting failure repeats the toast on each
        // failed attempt.
        UnityPurchasing.Initialize (this, builder);
    }


    /// <summary>
    /// Complete is returned on every path, so the store finishes the transaction before the receipt
    /// post below has answered.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        AlertViewManager.CloseLoading();
        Debug.Log ("IAP成功");
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
        {
            // The receipt comes from the Apple extension, which is only obtained in OnInitialized,
            // hence the platform check.
            var receipt = m_AppleExtensions.GetTransactionReceiptForProduct(e.purchasedProduct);

            //提交服务器验证
            PurchaseReceipt(currentItem, receipt);
        }
        else
        {
            AlertViewManager.ShowToast (SingletonTemplate<LanguageManager>.Instance.Get (95), "Canvas");
        }
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        AlertViewManager.CloseLoading();
        if (r == PurchaseFailureReason.UserCancelled)
        {
            AlertViewManager.ShowToast(LanguageManager.SetLocalizationString("取消购买", "Pucchase Cancel"), "Canvas");
        }
        else
        {
            AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get (95), "Canvas");
        }
    }
    
    /// <summary>
    /// Kept so a new click can kill the previous timeout.
    /// </summary>
    private Tweener countdown;
    public void OnPurchaseClicked(ItemModel item)
    {
        int delay = 0;
        if (countdown != null)
        {
            countdown.Kill(false);
        }
        // Tweens a throwaway int from 0 to 99 over 20 seconds purely as a timer; on completion, if
        // a loading view is still up, it closes it and toasts a timeout. Kill(false) above stops
        // the earlier timer without running its completion.
        countdown = DOTween.To(() => delay, (x) => delay = x, 99, 20).OnComplete(() =>
        {
            if (AlertViewManager.loadingView != null)
            {
                AlertViewManager.CloseLoading();
                AlertViewManager.ShowToast(LanguageManager.SetLocalizationString("请求超时,请重新购买", "Request timeout, please repurchase"), "Canvas");
            }
        });
        
        AlertViewManager.ShowToast (SingletonTemplate<LanguageManager>.Instance.Get (96), "Canvas");
        
        currentItem = item;
        AlertViewManager.ShowLoadingView ("Canvas");
        
        // The product id is the item id as text, so it must match one registered in InitPurchase.
        controller.InitiatePurchase(item.itemId.ToString());
    }
    
    /// <summary>
    /// Clears the loading view for a deferred Apple purchase and toasts its product id; no receipt
    /// is posted here.
    /// </summary>
    private void OnDeferred(Product item)
    {
        AlertViewManager.CloseLoading();
        AlertViewManager.ShowToast ("Purchase deferred:" + item.definition.id, "Canvas");
    }
    
    //提交验证
    void PurchaseReceipt(ItemModel item, string r)
    {
        Debug.Log(r);

        // The post only starts once this toast is destroyed, so the request waits for the toast to
        // go away.
        AlertViewManager.ShowToast (SingletonTemplate<LanguageManager>.Instance.Get (97), "Canvas").SetDestoryAction (() =>
        {
            var data = new JsonData();
            data["receipt-data"] = r;
            // The receipt string travels in the JSON field "receipt-data".
            SingletonTemplate<HttpRequest>.Instance.POST("/api/teltenia/item/receipt/ios", data, true,
                text =>
                {
                    AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(85), "Canvas");
                    // itemValue is parsed as an int at grant time, so it must hold a number; the
                    // log parses it again.
                    SingletonTemplate<CoinManager>.Instance.GainDiamond(int.Parse(item.itemValue));
                    Debug.Log("Gain diamond = " + int.Parse(item.itemValue));
                },
                (error, message) =>
                {
                    // HttpRequest hands a message only with a 401 (it has toasted the server's own
                    // already); a null one gave no toast to wait on, so the retry never came.
                    AlertViewManager.ShowToast(message ?? SingletonTemplate<LanguageManager>.Instance.Get(95), "Canvas").SetDestoryAction(() =>
                    {
                        AlertViewManager.ShowConfirmView(
                            SingletonTemplate<LanguageManager>.Instance.Get(98),
                            () =>
                            {
                                // Confirming resubmits the same item and receipt, as many times as
                                // the user confirms.
                                PurchaseReceipt(item, r);
                            },
                            null,
                            null
                        );
                    });
                }
            );
        });
    }
}
