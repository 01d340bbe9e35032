/*
 * Shows a chips unlock button for skins with status 10, labelled with owned versus needed chip
 * counts. When pressed, it opens one of two dialogs: one that sends the player to the chest scene,
 * or one that confirms spending the chips. Init stores the skin and, for unlockType 3 only, calls
 * InitButtonUI, which fills the counts that ButtonHandler later compares. The chip item is looked
 * up in ItemManager by the skin's unlockParam, and the needed count comes from ShopManager's skin
 * index by skin id.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnChips : BtnBase
{
    public Text btnText;            //按钮文字（直接显示）
    public Text valueText;            //按钮底的数值文字（onwChips/needChips）
    public Image chipImage;             //数值旁的image

    public GameObject valueTextObject;

    public GameObject chipImageObject;

    // Button上的文字显示节点
    public GameObject btnTextObject;

    //needChipsView
    public GameObject needChipsViewPrefab;
    private GameObject needChipsView;

    //useChipsView
    public GameObject useChipsViewPrefab;
    private GameObject useChipsView;

    /// <summary>
    /// Both counts stay 0 until InitButtonUI fills them, so an unfilled button takes the confirm
    /// branch, because 0 &lt; 0 is false.
    /// </summary>
    private int ownChips;
    private int needChipds;
    private SkinModel skin;
    public void Init(SkinModel s)
    {
        skin = s;

        if (s.status != 10)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        if (s.unlockType == 3)
        {
            InitButtonUI();
        }
    }

    public void InitButtonUI()
    {
        // When the item entry is null, the counts, label and image all keep their earlier values.
        if (SingletonTemplate<ItemManager>.Instance.itemsDict[skin.unlockParam] != null)
        {
            ownChips = SingletonTemplate<ItemManager>.Instance.itemsDict[skin.unlockParam].quantity;
            needChipds = SingletonTemplate<ShopManager>.Instance.SkinIndex[skin.id].unlockValue;
            btnTextObject.SetActive(false);
            // For example, 3 owned and 10 needed reads "3/10".
            valueText.text = ownChips.ToString() + "/" + needChipds.ToString();
            chipImage.sprite = ImageManager.Instance.ChipSpriteDict[skin.id];
        }
    }

    public void ButtonHandler()
    {
        // With 3 owned and 10 needed, this opens the dialog whose button loads the chest scene.
        if (ownChips < needChipds)
        {
            needChipsView = AlertViewManager.ShowAlertView().SetContentView(needChipsViewPrefab, (obj) =>
                 {
                     obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                     {
                         telteNia.GameSceneManager.LoadScene("chest", null);
                     });
                 }).gameObject;
        }
        else
        {
            useChipsView = AlertViewManager.ShowAlertView().SetContentView(useChipsViewPrefab, (obj) =>
                {

                    switch (SingletonTemplate<GameManager>.Instance.SelectLanguage)
                    {
                        case GameManager.Language.Chinese:
                            // The text names the needed count and the chip item's localized name;
                            // any language other than Chinese or English keeps the prefab's text.
                            obj.transform.Find("Desc").GetComponent<Text>().text = "消耗" + needChipds + "个" + SingletonTemplate<ItemManager>.Instance.itemsDict[skin.unlockParam].nameCH + "解锁" + skin.name + "吗？"; break;
                        case GameManager.Language.English:
                            obj.transform.Find("Desc").GetComponent<Text>().text = "Cost " + needChipds + " " + SingletonTemplate<ItemManager>.Instance.itemsDict[skin.unlockParam].nameEN + " to unlock " + skin.name + " ?"; break;
                        default:
                            break;
                    }
                    obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The chip item id goes along with the price so the spend targets that
                        // item.
                        PaySkinSetting ps = new PaySkinSetting(Currency.chips, skin.price, skin.unlockParam);
                        BuyHandller(ps, true, useChipsView);
                    });
                }).gameObject;
        }
    }
}
