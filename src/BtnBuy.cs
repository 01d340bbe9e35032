/*
 * Shows a buy button for a skin whose status is 9. When pressed, it opens either a confirmation
 * dialog or a top-up dialog, depending on whether the player holds enough of the required
 * currency. Init must run before ButtonHandler, because the handler reads the skin that Init
 * stores. The currency is picked by unlockParam: 1 means coins, read by parsing the shop scene's
 * coin label, and 2 means diamonds, read from CoinManager. Confirming hands BuyHandller a
 * PaySkinSetting built from the skin's price, together with the open dialog object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnBuy : BtnBase
{
    /// <summary>
    /// Values match the unlockParam codes compared in ButtonHandler.
    /// </summary>
    private enum AssetType
    {
        Coin = 1,
        Diamond = 2,
    }


    public Sprite coin;
    public Sprite diamond;
    public Text btnPrice;         //数值
    public Image btnIcon;         //图标

    //SOLLABEXPayView
    public GameObject payViewPrefab;
    /// <summary>
    /// The confirm lambda reads this field at click time, after SetContentView has returned and the
    /// field has been assigned.
    /// </summary>
    private GameObject payView;

    //充值界面
    public GameObject chargeViewPrefab;
    private GameObject chargeView;

    private SkinModel skin;

    public void Hidden()
    {
        gameObject.SetActive(false);
    }
    public void Visbility()
    {
        gameObject.SetActive(true);
    }
    public void Init(SkinModel s)
    {
        skin = s;

        // Any status other than 9 hides the button and leaves the price and icon as they were.
        if (skin.status != 9)
        {
            Hidden();
            return;
        }
        Visbility();
        btnPrice.text = skin.unlockValue.ToString();


        // The icon is only set for unlockType 2, and only when unlockParam is 1 or 2; otherwise
        // the previous sprite stays.
        if (skin.unlockType == 2)
        {
            btnPrice.text = skin.unlockValue.ToString();
            if (skin.unlockParam == 1)
            {
                btnIcon.sprite = coin;
            }
            else if (skin.unlockParam == 2)
            {
                btnIcon.sprite = diamond;
            }
        }
    }

    /// <summary>
    /// Nothing happens when unlockParam is neither 1 nor 2, and each press opens a new dialog
    /// through AlertViewManager.
    /// </summary>
    public void ButtonHandler()
    {
        if (skin.unlockParam == (int)AssetType.Coin)
        {
            // The balance is parsed from the coin label text, so a label that is not a plain
            // integer makes int.Parse throw; for example, a label of "250" with an unlockValue of
            // 300 takes the top-up branch.
            int ownCoin = int.Parse(ShopSceneManager.Instance.coin.value.text);
            if (ownCoin < skin.unlockValue)
            {
                // The top-up dialog uses language string 105 and sends the player to the pay scene
                // in coin mode.
                chargeView = AlertViewManager.ShowAlertView().SetContentView(chargeViewPrefab, (obj) =>
                  {
                      obj.transform.Find("Desc").GetComponent<Text>().text = SingletonTemplate<LanguageManager>.Instance.Get(105);
                      obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                      {
                          telteNia.GameSceneManager.LoadScene("pay", new PayRequireModel(PayRequireModel.PayMode.Coin));
                      });
                  }).gameObject;
            }
            else
            {
                payView = AlertViewManager.ShowAlertView().SetContentView(payViewPrefab, (obj) =>
                {
                    obj.transform.Find("IconImage").GetComponent<Image>().sprite = coin;
                    obj.transform.Find("Value").GetComponent<Text>().text = skin.unlockValue.ToString();
                    // Only Chinese and English set the description; any other language keeps the
                    // prefab's text.
                    switch (GameManager.Instance.SelectLanguage)
                    {
                        case GameManager.Language.Chinese:
                            obj.transform.Find("Desc").GetComponent<Text>().text = "购买 " + skin.name + "?"; break;
                        case GameManager.Language.English:
                            obj.transform.Find("Desc").GetComponent<Text>().text = "to purchase " + skin.name + "?"; break;
                    }
                    obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The amount charged is skin.price, while the balance check and the shown
                        // value use unlockValue.
                        PaySkinSetting ps = new PaySkinSetting(Currency.coin, skin.price);
                        BuyHandller(ps, true, payView);
                    });
                }).gameObject;
            }
        }
        else if (skin.unlockParam == (int)AssetType.Diamond)
        {
            // Diamonds are read from CoinManager directly rather than from a label.
            int ownDiamond = CoinManager.Instance.DiamondValue;
            if (ownDiamond < skin.unlockValue)
            {
                chargeView = AlertViewManager.ShowAlertView().SetContentView(chargeViewPrefab, (obj) =>
                {
                    // Diamond shortfall uses language string 104 and opens the pay scene in gem
                    // mode.
                    obj.transform.Find("Desc").GetComponent<Text>().text = SingletonTemplate<LanguageManager>.Instance.Get(104);
                    obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        telteNia.GameSceneManager.LoadScene("pay", new PayRequireModel(PayRequireModel.PayMode.Gem));
                    });
                }).gameObject;
            }
            else
            {
                payView = AlertViewManager.ShowAlertView().SetContentView(payViewPrefab, (obj) =>
                {
                    obj.transform.Find("IconImage").GetComponent<Image>().sprite = diamond;
                    obj.transform.Find("Value").GetComponent<Text>().text = skin.unlockValue.ToString();
                    switch (GameManager.Instance.SelectLanguage)
                    {
                        case GameManager.Language.Chinese:
                            obj.transform.Find("Desc").GetComponent<Text>().text = "购买 " + skin.name + "?"; break;
                        case GameManager.Language.English:
                            obj.transform.Find("Desc").GetComponent<Text>().text = "to purchase " + skin.name + "?"; break;
                    }
                    obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        PaySkinSetting ps = new PaySkinSetting(Currency.diamond, skin.price);
                        BuyHandller(ps, true, payView);
                    });
                }).gameObject;
            }
        }
    }
}
