/*
 * Shows a shop list of either coin or gem items, depending on the mode passed in by the scene
 * loader, and handles the purchase flow for each. Coin items are paid for with diamonds through a
 * server purchase call. Gem items first offer phone binding to unbound users. They then pay
 * through an Alipay order on Android, the App Store purchase flow on iPhone, or show an
 * unsupported-platform alert elsewhere. The clicked item is kept in currentItemModel, which the
 * later asynchronous callbacks and FromAndroid read. A purchase click must therefore come before
 * those callbacks run.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using LitJson;

public class PayViewController : MonoBehaviour
{
    public GameObject contentView;
    public GameObject itemPrefab;
    public GameObject androidPayTypeAlertView;
    private PayRequireModel requireModel;
    public Sprite succesIcon;
    public GameObject bindingViewPrefab;
    private ItemModel currentItemModel;
    void Awake()
    {
        // The scene argument is read in Awake so that the mode is fixed before Start builds the
        // list. A scene opened without a PayRequireModel falls back to gem mode.
        requireModel = telteNia.GameSceneManager.GetCurrentSceneObject() as PayRequireModel;
        if (requireModel == null)
        {
            requireModel = new PayRequireModel(PayRequireModel.PayMode.Coin);
            requireModel.mode = PayRequireModel.PayMode.Gem;
        }
    }

    void Start()
    {
        // On iPhone in gem mode, the list is built only after the purchase system has initialized,
        // and a loading view covers the wait. Every other case builds the list immediately.
        if (Application.platform == RuntimePlatform.IPhonePlayer && requireModel.mode == PayRequireModel.PayMode.Gem)
        {
            AlertViewManager.ShowLoadingView();
            PurchaseManager.Instance.InitPurchase(() =>
            {
                AlertViewManager.CloseLoading();
                LoadData(ItemManager.Instance.items);
            });
        }
        else
        {
            LoadData(ItemManager.Instance.items);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            // The Java bridge exists only on Android. Alipay calls Pay on it, so that path relies
            // on Start having run first.
            currentActivity = new AndroidJavaObject("cn.zendenix.box.teltenia.myunitylib.Unity2Android");
        }



    }


    void LoadData(ItemModel[] items)
    {
        // Separate counters give consecutive indices to the items that pass the filter. For
        // example, items GEM, COIN, GEM in gem mode get indices 0 and 1.
        int coinIndex = 0;
        int gemIndex = 0;
        foreach (ItemModel model in items)
        {
            if (requireModel.mode == PayRequireModel.PayMode.Coin)
            {
                if (model.itemType == "COIN" && model.status == 1)
                {
                    CreateItem(model, PayItem.PayItemType.Coin, coinIndex++);
                }
                else
                {

                }

            }
            else
            {
                if (model.itemType == "GEM" && model.status == 1)
                {
                    CreateItem(model, PayItem.PayItemType.Gem, gemIndex++);
                }
                else
                {
                }
            }
        }
    }

    private void CreateItem(ItemModel model, PayItem.PayItemType type, int index)
    {
        var item = telteNia.Helper.CreateGameObject(contentView, itemPrefab);
        item.transform.localPosition = Vector3.zero;
        // Each PayItem receives PayButtonDidClick as its click callback, so every purchase enters
        // through that method.
        item.GetComponent<PayItem>().Init(index, model, type, PayButtonDidClick);
    }

    void PayButtonDidClick(PayItem button, ItemModel model, PayItem.PayItemType type)
    {

        if (model == null)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(99));
            return;
        }
        // This is stored so that the confirm and HTTP callbacks below know which item is being
        // bought.
        currentItemModel = model;
        AlertViewManager.CloseLoading();
        if (type == PayItem.PayItemType.Coin)
        {
            // If the price exceeds DiamondValue, confirming reloads the pay scene in gem mode
            // instead of buying.
            if (model.priceValue > CoinManager.Instance.DiamondValue)
            {

                AlertViewManager.ShowConfirmView(LanguageManager.Instance.Get(83), () =>
                {
                    //前去充钻石
                    telteNia.GameSceneManager.LoadScene("pay", new PayRequireModel(PayRequireModel.PayMode.Gem));
                });
            }
            else
            {
                // The localized format string receives the price as {0} and the item value as {1}.
                AlertViewManager.ShowConfirmView(string.Format(LanguageManager.Instance.Get(84), model.priceValue, model.itemValue), () =>
                {
                    PayCoin();
                });
            }
        }
        else if (type == PayItem.PayItemType.Gem)
        {
            Check(button);
        }

    }

    void PayCoin()
    {
        JsonData jsonData = new JsonData();
        jsonData["quantity"] = 1;
        HttpRequest.Instance.POST("/api/teltenia/purchase/" + currentItemModel.itemId, jsonData, true, (text) =>
           {
               var view = AlertViewManager.ShowToast(LanguageManager.Instance.Get(85));
               view.SetIcon(succesIcon);
               // Local balances change only after the server reports success. The price is
               // subtracted from diamonds, and itemValue, parsed as an integer, is added to coins.
               CoinManager.Instance.PayDiamond(currentItemModel.priceValue);
               CoinManager.Instance.GainCoin(int.Parse(currentItemModel.itemValue));

           }, (error, message) =>
           {
               Debug.Log(error);
               AlertViewManager.ShowToast(message);
           });
    }


    void Check(PayItem button)
    {
        // Unbound users get a choice. Confirm pays anyway, and cancel opens an alert holding the
        // binding view. The third callback relabels both buttons.
        bool isBinding = UserManager.Instance.isBound;
        if (!isBinding)
        {
            AlertViewManager.ShowConfirmView(LanguageManager.Instance.Get(86), () =>
            {
                PayGem(button);
            },
            () =>
            {
                //去绑定手机
                var bindingView = AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(87), true);
                bindingView.SetContentView(bindingViewPrefab);

            },
            (obj) =>
            {
                obj.confirmLabel.text = LanguageManager.Instance.Get(88);
                obj.cancelLabel.text = LanguageManager.Instance.Get(89);
            });
        }
        else
        {
            PayGem(button);
        }
    }

    void PayGem(PayItem button)
    {




        // The runtime platform alone decides the payment channel.
        if (Application.platform == RuntimePlatform.Android)
        {
            Alipay();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //直接调用苹果充值
            PurchaseManager.Instance.OnPurchaseClicked(currentItemModel);

        }
        else
        {
            var alertView = AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(92), true);
            alertView.SetMessage(LanguageManager.Instance.Get(91));
        }

    }

    void WechatPay()
    {

        AlertViewManager.ShowToast(LanguageManager.Instance.Get(93));
    }
    AndroidJavaObject currentActivity;
    AlertView androidPayTyepAlertView;
    void Alipay()
    {
        JsonData jsonData = new JsonData();
        jsonData["quantity"] = 1;
        jsonData["itemId"] = currentItemModel.itemId;

        // The server's response text is passed unchanged to the native Pay method.
        HttpRequest.Instance.POST("/api/teltenia/alipay/orders", jsonData, true, (text) =>
           {
               //调用android支付支付宝
               currentActivity.Call("Pay", text);
           }, (error, message) =>
           {
               AlertViewManager.ShowToast(message);
           });
    }

    /// <summary>
    /// This is a public string receiver for the native side. It ignores msg and credits the last
    /// clicked item's itemValue as diamonds.
    /// </summary>
    public void FromAndroid(string msg){
         AlertViewManager.ShowToast(LanguageManager.Instance.Get(85));
        CoinManager.Instance.GainDiamond(int.Parse(currentItemModel.itemValue));
    }
}
