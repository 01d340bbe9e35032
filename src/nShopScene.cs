/*
 * Drives the skin shop. At start it localizes every skin's text, builds a lookup from character to
 * cell, and initializes each character's head button from the shop data. Picking a character
 * spawns its model under stumps; picking a skin stores it and lets each of the five action buttons
 * decide from the status whether to show. The current skin, cell and model controller live in
 * static fields, so they are shared and outlive this object. When the scene was opened from the
 * skin guide, simulated clicks select a character and skin, and the guide panel is added.
 */
using System.Collections.Generic;
using UnityEngine;

public class nShopScene : MonoBehaviour
{
    public static SkinModel CurrentSkinModel;

    public static BoxCharacterSkin CurrentSpriteController;

    public static SpriteCell PreSpriteCell;

    public static SkinModel PreSkinModel;

    public static SpriteCell CurrentSpriteCell = null;



    [System.Serializable]
    public struct SpriteButton
    {
        public GameManager.Character character;
        public SpriteCell headButtonCell;
    }

    public Dictionary<int, SpriteCell> spriteButtons;
    

    public SpriteButton[] spriteButtonList;

    public GameObject stumps;

    public BtnBuy            btnBuy;
    public BtnChips          btnChips;
    public BtnSectionUnlock  btnSectionUnlock;
    public BtnSelected       btnSelected;
    public BtnPurchased      btnPurchased;

    private AudioSource audioSource;
    //debug mode features
    public static bool is_debug = false;

    public GameObject guildPanelObject;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        
        // With is_debug true, the scene skips both localization and button setup.
        if (!is_debug)
        {
            LanguageSwitch();

            Init(ShopManager.Instance.nShopData);
        }

        
       
    }

    void  SetSpriteBtnDictionay()
    {
        spriteButtons = new Dictionary<int, SpriteCell>();
        for (int i = 0; i < spriteButtonList.Length; i++)
        {
            // If a character appears twice, the first cell wins and later ones are ignored.
            if (!spriteButtons.ContainsKey((int)spriteButtonList[i].character))
            {
                spriteButtons.Add((int)spriteButtonList[i].character, spriteButtonList[i].headButtonCell);
            }
        }
    }


    public  void   Init(SpritesData data)
    {
        SetSpriteBtnDictionay();

        foreach (var spriteModel in data.character)
        {
            // Every character id in the data needs a cell in the lookup, or the Dictionary indexer
            // throws.
            spriteButtons[spriteModel.id].Init(spriteModel);
        }

        //启动时 如果是皮肤引导过来的 则执行模拟点击操作
        SkinGuildEvent();

    }

    /// <summary>
    /// 监听皮肤引导的按钮点击
    /// </summary>
    public  void   SkinGuildEvent()
    {
        SkinGuildSetting  sceneObj = telteNia.GameSceneManager.GetCurrentSceneObject() as SkinGuildSetting;

        // The scene object is removed before the simulated clicks, so the guide flow runs only
        // once for it.
        if (sceneObj!=null&&sceneObj.isComeFromSkinGuild)
        {
            //移除对象
            telteNia.GameSceneManager.RemoveSceneObject();
            //模拟事件
            spriteButtons[(int)GameManager.Character.BCM].HandlerButton();
            // Simulates a click on the first skin cell under the BCM button, then selects skin
            // 1101 explicitly.
            spriteButtons[(int)GameManager.Character.BCM].messages[0].GetComponent<SkinCell>().HandlerButton();

            HandlerCurrentSkin(ShopManager.Instance.SkinIndex[1101]);

            Instantiate(guildPanelObject, GameObject.Find("Canvas").transform);

        }
        else
        {
            return;
        }



    }

    public void HandlerCurrentSprite(SpriteCell CSpriteCell)
    {
        int childCount = stumps.transform.childCount;
        if (childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so indexing children with the count
            // taken beforehand still reaches each old model.
            for (int i = 0; i < childCount; i++)
            {
                Destroy(stumps.transform.GetChild(i).gameObject);
            }
        }
        CurrentSpriteCell = CSpriteCell;
        GameObject spriteObj = Instantiate(CurrentSpriteCell.spriteMod);
        spriteObj.GetComponent<Transform>().SetParent(stumps.GetComponent<RectTransform>());
        spriteObj.GetComponent<Transform>().localPosition = new Vector3(0, -80f, 0);
        spriteObj.GetComponent<Transform>().localRotation= new Quaternion(0, 180, 0, 0);

        spriteObj.GetComponent<Transform>().localScale = new Vector3(100, 100, 100);

        CurrentSpriteController = spriteObj.GetComponent<BoxCharacterSkin>();

        spriteObj.GetComponent<BoxCharacterAnimator>().In();
    }

    /// <summary>
    /// Each button checks its own status code (9 buy, 10 chips, 8 section unlock, 4 purchased, 5
    /// selected), so at most one of them is visible.
    /// </summary>
    public void HandlerCurrentSkin(SkinModel CSkinModel)
    {
        CurrentSkinModel = CSkinModel;

        btnBuy.Init(CurrentSkinModel);
        btnChips.Init(CurrentSkinModel);

        btnSectionUnlock.Init(CurrentSkinModel);
        btnPurchased.Init(CurrentSkinModel.status);
        btnSelected.Init(CurrentSkinModel.status);
    }
    
    //语言切换
    public  void  LanguageSwitch()
    {
        GameManager.Language  language = SingletonTemplate<GameManager>.Instance.SelectLanguage;

        Dictionary<int , SkinModel>  skinIndex = SingletonTemplate<ShopManager>.Instance.SkinIndex;

        // This overwrites the shared SkinModel objects held by ShopManager, so every reader sees
        // the localized name, intro and getWay; any other language leaves them unchanged.
        if (language==GameManager.Language.Chinese)
        {
            foreach (var item in skinIndex)
            {
                item.Value.name = item.Value.nameCH;
                item.Value.intro = item.Value.descCH;
                item.Value.getWay = item.Value.unlockDescCH;
            }
        }
        else if (language == GameManager.Language.English)
        {
            foreach (var item in skinIndex)
            {
                item.Value.name = item.Value.nameEN;
                item.Value.intro = item.Value.descEN;
                item.Value.getWay = item.Value.unlockDescEN;
            }
        }

    }
}
