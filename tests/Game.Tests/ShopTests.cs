/*
 * Shop, skin and unlock tests against a real server account. StoreTest signs in a new guest and
 * lets a test change that account on the server before the game loads it, ending in the lobby. The
 * test scenes hold no authored objects, so each test builds them by hand: a canvas kept inactive
 * until every inspector field is set, and prefabs under an inactive holder. Dialogs and
 * confirmations are found among the live views by the clone name of their content prefab or by
 * their text. ShopTests walks the buy, equip, chip and star unlock paths and checks the
 * server-backed state after each Reload.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using LitJson;
using telteNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The engine's part shared by the shop, pay and capsule machine tests: a guest whose account the
/// test may change on the server before the game loads it, plain UI objects, dialogs and toasts.
/// </summary>
public abstract class StoreTest : GameTest
{
    /// <summary>Signs in a new guest; prepare changes its account on the server; then loads it.</summary>
    protected static void SignIn(Action<string> prepare = null)
    {
        NewCanvas();
        // Creates a guest account; the token arrives in the callback and is waited for.
        HttpRequest.Instance.POST("/api/teltenia/users", null, false, (text) =>
            UserManager.Instance.token = JsonMapper.ToObject(text)["token"].ToString());
        RunUntil(() => !string.IsNullOrEmpty(UserManager.Instance.token));
        prepare?.Invoke(UserManager.Instance.token);
        LoadTexts(GameManager.Language.English);
        // The chip pictures of the first scene's ImageManager, kept across scenes.
        GameObject images = new GameObject("ImageManager");
        // The object stays inactive while its fields are set, since Unity runs Awake only once it
        // is activated.
        images.SetActive(false);
        ImageManager imageManager = images.AddComponent<ImageManager>();
        SetField(imageManager, "AvatarSpriteList", new Sprite[0]);
        // The sprite names match the skin ids 1001 and 1202 that the tests use.
        SetField(imageManager, "ChipsSpriteList", new[] { NewSprite("1001"), NewSprite("1202") });
        images.SetActive(true);
        Reload();
    }

    /// <summary>Loads the user from the server as the welcome screen does, ending in the lobby (with its canvas).</summary>
    protected static void Reload()
    {
        // GetUserInfo needs a canvas; none exists after a scene change.
        if (GameObject.Find("Canvas") == null)
        {
            NewCanvas();
        }
        GameManager.Instance.GetUserInfo();
        // Waits for both the lobby and the loaded skin index, then gives the lobby a fresh canvas.
        RunUntil(() => SceneManager.GetActiveScene().name == "lobby" && ShopManager.Instance.SkinIndex != null);
        NewCanvas();
    }

    /// <summary>A call to the server with the guest's token, waited for.</summary>
    protected static void Post(string path, string json)
    {
        bool done = false;
        // Either callback ends the wait; callers see the effect through a later Reload.
        HttpRequest.Instance.POST(path, JsonMapper.ToObject(json), false, (t) => done = true, (e, m) => done = true);
        RunUntil(() => done);
    }

    protected static void LoadScene(string scene, object sceneObject = null)
    {
        GameSceneManager.LoadScene(scene, sceneObject);
        RunUntil(() => SceneManager.GetActiveScene().name == scene);
    }


    protected static void SetField(object target, string name, object value)
    {
        // Finds public or private instance fields; an unknown name gives null from GetField and a
        // NullReferenceException.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    protected static Sprite NewSprite(string name)
    {
        // A 1x1 texture is enough for a sprite whose only use is its name.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    protected static GameObject Ui(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        // With worldPositionStays false, the child keeps its local values under the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    protected static T Ui<T>(string name, GameObject parent) where T : Component => Ui(name, parent).AddComponent<T>();

    /// <summary>A scene's root under which objects are built; Awake runs once it is shown.</summary>
    protected static GameObject NewScene()
    {
        // Starts inactive so Awake waits until every component and field is in place.
        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static GameObject prefabs;

    /// <summary>A prefab: kept under an inactive holder, so it is never live itself.</summary>
    protected static GameObject Prefab(string name)
    {
        // Created on first use and shared by every prefab for the rest of the process; being
        // inactive, its children never run.
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        return Ui(name, prefabs);
    }

    /// <summary>A dialog's content view with the children that the buttons look up.</summary>
    protected static GameObject DialogPrefab(string name)
    {
        GameObject view = Prefab(name);
        Ui<Text>("Desc", view);
        Ui<Text>("Value", view);
        Ui<Image>("IconImage", view);
        Ui<Button>("Button", view);
        return view;
    }

    /// <summary>The open dialog built from the named content view.</summary>
    protected static GameObject Dialog(string name)
    {
        EngineLoop.Frames(2);
        // Unity names instantiated copies with "(Clone)" appended, which is how the dialog built
        // from the named prefab is matched.
        AlertView alert = UnityEngine.Object.FindObjectsOfType<AlertView>().LastOrDefault(a => a.content != null && a.content.name == name + "(Clone)");
        Assert.True(alert != null, "no dialog " + name);
        return alert.content;
    }

    protected static void Click(GameObject dialog) => dialog.transform.Find("Button").GetComponent<Button>().onClick.Invoke();

    protected static DefalutAlertView Confirmation(string text)
    {
        EngineLoop.Frames(2);
        // Matched on the exact confirmation text.
        DefalutAlertView view = UnityEngine.Object.FindObjectsOfType<DefalutAlertView>().LastOrDefault(v => v.content == text);
        Assert.True(view != null, "no confirmation: " + text);
        return view;
    }

    protected static string Text(int id) => LanguageManager.Instance.Get(id);
}

public class ShopTests : StoreTest
{
    /// <summary>The objects of scene "newShop" with their inspector fields.</summary>
    static nShopScene BuildShop()
    {
        GameObject canvas = NewScene();
        Ui<ShopSceneManager>("ShopSceneManager", canvas);
        Coin coin = Ui<Coin>("Coin", canvas);
        coin.value = Ui<Text>("Value", coin.gameObject);
        Diamond diamond = Ui<Diamond>("Diamond", canvas);
        diamond.value = Ui<Text>("Value", diamond.gameObject);
        foreach (string text in new[] { "skin_name", "skin_introduceContent", "skin_getWayContent" })
        {
            Ui<Text>(text, canvas);
        }
        GameObject model = Prefab("Model");
        model.AddComponent<Animator>();
        BoxCharacterSkin skin = model.AddComponent<BoxCharacterSkin>();
        skin.render = model.AddComponent<MeshRenderer>();
        skin.currentTextureName = "";
        // One texture per known skin id, named with that id.
        skin.textures = ShopManager.Instance.SkinIndex.Keys.Select(id => new Texture2D(1, 1) { name = id.ToString() }).ToArray();
        model.AddComponent<BoxCharacterAnimator>();
        GameObject item = Prefab("SkinCell");
        SkinCell cell = item.AddComponent<SkinCell>();
        cell.button = item.AddComponent<Button>();
        cell.skinHeadBackGroundImage = item.AddComponent<Image>();
        cell.selet_icon = Ui("Selected", item);
        cell.lock_icon = Ui("Lock", item);
        cell.skinHeadImage = Ui<Image>("Head", item);

        GameObject heads = Ui<SpriteHeadContent>("SpriteContent", canvas).gameObject;
        Ui<SkinHeadContent>("SkinContent", canvas);
        nShopScene shop = Ui<nShopScene>("Shop", canvas);
        shop.stumps = Ui("Stumps", canvas);
        shop.guildPanelObject = Prefab("GuidePanel");
        shop.guildPanelObject.AddComponent<SkinSceneGuildPanel>();
        // The order LDH, BCM, BOBO fixes the indices 0, 1 and 2 used by Character(shop, index).
        shop.spriteButtonList = new[] { GameManager.Character.LDH, GameManager.Character.BCM, GameManager.Character.BOBO }.Select(c =>
        {
            SpriteCell head = Ui<SpriteCell>(c.ToString(), heads);
            head.button = head.gameObject.AddComponent<Button>();
            head.bgImage = head.gameObject.AddComponent<Image>();
            head.spriteMod = model;
            head.item = item;
            head.skinHeadList = new SpriteCell.SkinHead[0];
            return new nShopScene.SpriteButton { character = c, headButtonCell = head };
        }).ToArray();

        BtnBuy buy = shop.btnBuy = Ui<BtnBuy>("BtnBuy", canvas);
        buy.btnPrice = Ui<Text>("Price", buy.gameObject);
        buy.btnIcon = Ui<Image>("Icon", buy.gameObject);
        buy.coin = NewSprite("coin");
        buy.diamond = NewSprite("diamond");
        buy.payViewPrefab = DialogPrefab("PayView");
        buy.chargeViewPrefab = DialogPrefab("ChargeView");
        BtnChips chips = shop.btnChips = Ui<BtnChips>("BtnChips", canvas);
        chips.btnText = Ui<Text>("Label", chips.gameObject);
        chips.btnTextObject = chips.btnText.gameObject;
        chips.valueText = Ui<Text>("Value", chips.gameObject);
        chips.chipImage = Ui<Image>("Chip", chips.gameObject);
        chips.needChipsViewPrefab = DialogPrefab("NeedChipsView");
        chips.useChipsViewPrefab = DialogPrefab("UseChipsView");
        shop.btnSectionUnlock = Ui<BtnSectionUnlock>("BtnSectionUnlock", canvas);
        shop.btnSectionUnlock.unlockText = Ui<Text>("Text", shop.btnSectionUnlock.gameObject);
        shop.btnSectionUnlock.unLockViewPrefab = DialogPrefab("UnlockView");
        shop.btnSelected = Ui<BtnSelected>("BtnSelected", canvas);
        shop.btnPurchased = Ui<BtnPurchased>("BtnPurchased", canvas);
        canvas.SetActive(true);
        EngineLoop.Frames(2);
        return shop;
    }

    static SpriteCell Character(nShopScene shop, int index) => shop.spriteButtonList[index].headButtonCell;

    /// <summary>
    /// messages holds the skin cells the head lists for its character.
    /// </summary>
    static SkinCell Skin(nShopScene shop, int character, int index) => Character(shop, character).messages[index].GetComponent<SkinCell>();

    static nShopScene OpenShop()
    {
        LoadScene("newShop");
        return BuildShop();
    }

    /// <summary>
    /// Reads the state from SkinIndex, which the shop and Reload refresh from the server.
    /// </summary>
    static int Status(int skinId) => ShopManager.Instance.SkinIndex[skinId].status;

    static void Stars(string token) => Post("/api/teltenia/level", "{\"levelId\":\"1-1\",\"tasks\":[1,2,3]}");

    // The shop lists LDH's skins with their states; a coin skin is bought (skins/buy) and worn
    // (skins/use), the old one is worn again from the purchased button, and a diamond skin that
    // costs more than the balance offers the pay scene.
    [Fact]
    public void SkinsListedBoughtWithCoinsAndEquipped()
    {
        SignIn();
        nShopScene shop = OpenShop();

        // LDH has three skins: the first is worn, the other two locked, so the selected button
        // shows instead of buy.
        Assert.Equal(3, Character(shop, 0).messages.Count);
        Assert.True(Skin(shop, 0, 0).selet_icon.activeSelf);
        Assert.True(Skin(shop, 0, 1).lock_icon.activeSelf && Skin(shop, 0, 2).lock_icon.activeSelf);
        Assert.True(shop.btnSelected.gameObject.activeSelf);
        Assert.False(shop.btnBuy.gameObject.activeSelf);

        Skin(shop, 0, 1).HandlerButton();
        Assert.Equal("Golden LDH", GameObject.Find("skin_name").GetComponent<Text>().text);
        Assert.True(shop.btnBuy.gameObject.activeSelf);
        Assert.False(shop.btnSelected.gameObject.activeSelf);
        Assert.Equal("200", shop.btnBuy.btnPrice.text);
        shop.btnBuy.ButtonHandler();
        Click(Dialog("PayView"));
        // Buying also wears the skin, so 1002 becomes Selected and 1001 falls back to Purchased.
        RunUntil(() => Status(1002) == (int)SkinCell.SkinState.Selected);

        Assert.Equal((int)SkinCell.SkinState.Purchased, Status(1001));
        Assert.Equal(300, CoinManager.Instance.CoinValue);
        Assert.Equal("300", GameObject.Find("Coin").GetComponent<Coin>().value.text);
        Assert.Equal("1002", GameManager.Instance.currentSkin);
        Assert.True(Skin(shop, 0, 1).selet_icon.activeSelf);

        Skin(shop, 0, 0).HandlerButton();
        Assert.True(shop.btnPurchased.gameObject.activeSelf);
        shop.btnPurchased.ButtonHandler();
        RunUntil(() => Status(1001) == (int)SkinCell.SkinState.Selected);
        Assert.Equal((int)SkinCell.SkinState.Purchased, Status(1002));
        Assert.Equal("1001", GameManager.Instance.currentSkin);

        Skin(shop, 0, 2).HandlerButton();
        // The third skin costs 50 diamonds, more than the balance, so the charge dialog opens
        // instead of the pay dialog.
        Assert.Equal("50", shop.btnBuy.btnPrice.text);
        shop.btnBuy.ButtonHandler();
        GameObject charge = Dialog("ChargeView");
        Assert.Equal(Text(104), charge.transform.Find("Desc").GetComponent<Text>().text);
        Click(charge);
        RunUntil(() => SceneManager.GetActiveScene().name == "pay");
        // The pay scene gets its mode as the scene object.
        Assert.Equal(PayRequireModel.PayMode.Gem, ((PayRequireModel)GameSceneManager.GetCurrentSceneObject()).mode);
        // Reloading from the server shows nothing changed by the pay scene: still 300 coins and
        // 1001 worn.
        Reload();
        Assert.Equal(300, CoinManager.Instance.CoinValue);
        Assert.Equal((int)SkinCell.SkinState.Selected, Status(1001));
        Assert.Equal((int)SkinCell.SkinState.Purchased, Status(1002));
        Assert.Empty(EngineLoop.Errors);
    }

    // Chips: too few lead to the capsule machine; with enough (40 prizes drawn) the skin is unlocked,
    // the chips are spent and the skin is worn by its character.
    [Fact]
    public void ChipSkinLeadsToCapsuleMachineThenUnlocks()
    {
        SignIn();
        nShopScene shop = OpenShop();
        // Index 2 selects BOBO.
        Character(shop, 2).HandlerButton();
        Skin(shop, 2, 1).HandlerButton();
        Assert.True(shop.btnChips.gameObject.activeSelf);
        // Shown as owned/needed chips.
        Assert.Equal("0/5", shop.btnChips.valueText.text);
        shop.btnChips.ButtonHandler();
        Click(Dialog("NeedChipsView"));
        RunUntil(() => SceneManager.GetActiveScene().name == "chest");

        // A static server setting: one draw yields 40 prizes, and finally restores 3 for later
        // tests.
        Server.PrizesPerCapsule = 40;
        try
        {
            Post("/api/teltenia/gashapon", "{\"itemId\":111}");
        }
        finally
        {
            Server.PrizesPerCapsule = 3;
        }
        Reload();
        int owned = ItemManager.Instance.itemsDict[131].quantity;
        // Forty prizes are expected to give at least the 5 chips of item 131 that the skin needs.
        Assert.True(owned >= 5);
        shop = OpenShop();
        Character(shop, 2).HandlerButton();
        Skin(shop, 2, 1).HandlerButton();
        Assert.Equal(owned + "/5", shop.btnChips.valueText.text);
        shop.btnChips.ButtonHandler();
        GameObject use = Dialog("UseChipsView");
        Assert.Equal("Cost 5 BOBO fragment to unlock Puzzle BOBO ?", use.transform.Find("Desc").GetComponent<Text>().text);
        Click(use);
        RunUntil(() => Status(1202) == (int)SkinCell.SkinState.Selected);

        // Exactly the 5 chips are spent, and the unlocked skin is worn as BOBO becomes the current
        // character.
        Assert.Equal(owned - 5, ItemManager.Instance.itemsDict[131].quantity);
        Assert.Equal(GameManager.Character.BOBO, GameManager.Instance.currentCharacter);
        Assert.Equal(3, ShopManager.Instance.SpriteIndex[12].state);
        Assert.Equal(2, ShopManager.Instance.SpriteIndex[10].state);
        // LDH's skin 1001 drops from worn to purchased.
        Assert.Equal((int)SkinCell.SkinState.Purchased, Status(1001));
        Assert.Empty(EngineLoop.Errors);
    }

    // Stars: too few show the hint and lead home; with the chapter's pass stars the skin unlocks on
    // sight (no currency) and the purchased button shows instead.
    [Fact]
    public void StarSkinUnlocksOnceChapterStarsAreReached()
    {
        SignIn();
        nShopScene shop = OpenShop();
        Character(shop, 1).HandlerButton();
        // BCM's skin 1101 starts in the Section state, locked behind stars.
        Assert.Equal((int)SkinCell.SkinState.Section, Status(1101));
        Assert.True(shop.btnSectionUnlock.gameObject.activeSelf);
        Assert.Equal(Text(112), shop.btnSectionUnlock.unlockText.text);
        shop.btnSectionUnlock.ButtonHandler();
        Click(Dialog("UnlockView"));
        // Without the stars, the unlock dialog leads to the home scene.
        RunUntil(() => SceneManager.GetActiveScene().name == "home");

        Stars(null);
        Reload();
        Assert.Equal(3, SectionManager.Instance.ownStars);
        shop = OpenShop();
        Character(shop, 1).HandlerButton();
        // Once the stars are reached, just showing BCM unlocks the skin, with no coins spent.
        RunUntil(() => Status(1101) == (int)SkinCell.SkinState.Purchased);
        Assert.False(shop.btnSectionUnlock.gameObject.activeSelf);
        Assert.True(shop.btnPurchased.gameObject.activeSelf);
        Assert.Equal(530, CoinManager.Instance.CoinValue); // 500 + 30 for the level's tasks, none spent
        shop.btnPurchased.ButtonHandler();
        // The purchased button wears the skin and also makes BCM the current character.
        RunUntil(() => Status(1101) == (int)SkinCell.SkinState.Selected);
        Assert.Equal(GameManager.Character.BCM, GameManager.Instance.currentCharacter);
        Assert.Empty(EngineLoop.Errors);
    }

    // The star skin unlocked after a level opens the skin guide once; it leads back to the shop
    // showing that skin, with the guide panel on top.
    [Fact]
    public void SkinGuideOpensOnceAndLeadsBackToShop()
    {
        // The stars are saved on the server before the first load.
        SignIn(Stars);
        ShopManager.Instance.UnlockSectionSkin();
        RunUntil(() => Status(1101) == (int)SkinCell.SkinState.Purchased);
        // The skin guide has not been played yet.
        Assert.Equal("false", PlayerPrefs.GetString("isPlayedGuild"));
        ShopManager.Instance.GoToSkinGuild();
        RunUntil(() => SceneManager.GetActiveScene().name == "skinGuild");

        GameObject canvas = NewScene();
        SkinGuildController guide = Ui<SkinGuildController>("SkinGuild", canvas);
        guide.spriteAniController = Ui<Animator>("Model", canvas).gameObject.AddComponent<BoxCharacterAnimator>();
        guide.guildPanelObject = Ui("GuidePanel", canvas);
        guide.guildPanelObject.SetActive(false);
        // The panel starts hidden; the controller shows it after idle animations, three of them by
        // the time of the check.
        canvas.SetActive(true);
        RunUntil(() => guide.guildPanelObject.activeSelf, 400);
        Assert.Equal(3, guide.spriteAniController.animator.TriggerLog.Count(t => t == "look_around_idle"));
        guide.HandlerButton();
        RunUntil(() => SceneManager.GetActiveScene().name == "newShop");
        nShopScene shop = BuildShop();

        // The shop opens on the guide's skin and BCM's head, with the guide panel built and no
        // scene object passed.
        Assert.Equal(1101, nShopScene.CurrentSkinModel.id);
        Assert.Same(Character(shop, 1), nShopScene.CurrentSpriteCell);
        Assert.True(shop.btnPurchased.gameObject.activeSelf);
        Assert.NotNull(GameObject.FindObjectOfType<SkinSceneGuildPanel>());
        Assert.Null(GameSceneManager.GetCurrentSceneObject());
        // A second call within 60 frames stays in the shop, so the guide opens only once.
        ShopManager.Instance.GoToSkinGuild();
        EngineLoop.Frames(60);
        Assert.Equal("newShop", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }
}
