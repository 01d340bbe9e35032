/*
 * Runs the pay screen and the capsule machine screen against the test server. OpenPay and
 * OpenChest load the scene through the game's loaders, rebuild its objects in code with their
 * inspector fields, switch the canvas on and run two frames. The tests sign in, tap items, answer
 * confirmations by their expected text and wait on balances, toasts or animation stages. Each test
 * ends with Reload and checks that CoinManager and ItemManager come back with the same balances,
 * so the values are those the server kept, and that the engine logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PayTests : StoreTest
{
    /// <summary>The objects of scene "pay" with their inspector fields.</summary>
    static PayViewController BuildPay()
    {
        // The canvas is switched on only after every field is set, so the controllers' start-up
        // code finds the full setup before the items are read.
        GameObject canvas = NewScene();
        PayViewController pay = Ui<PayViewController>("Pay", canvas);
        pay.contentView = Ui("Content", canvas);
        pay.succesIcon = NewSprite("success");
        pay.bindingViewPrefab = Prefab("BindingView");
        // One array serves as background, value and price sprites: index 0 for coin and index 1
        // for gem. The seven icons are three coin and four gem entries, matching the three coin
        // packs and four diamond packs the tests expect.
        GameObject view = pay.itemPrefab = Prefab("PayItem");
        PayItem item = view.AddComponent<PayItem>();
        item.bgImages = item.valueImages = item.priceImages = new[] { NewSprite("coin"), NewSprite("gem") };
        item.allIcons = new[] { "coin1", "coin2", "coin3", "gem1", "gem2", "gem3", "gem4" }.Select(NewSprite).ToArray();
        item.bgImage = view.AddComponent<Image>();
        item.titleLabel = Ui<Text>("Title", view);
        item.iconImage = Ui<Image>("Icon", view);
        item.valueLabel = Ui<Text>("Value", view);
        item.valueImage = Ui<Image>("ValueIcon", view);
        item.priceLabel = Ui<Text>("Price", view);
        item.priceImage = Ui<Image>("PriceIcon", view);
        item.button = Ui<Button>("Button", view);
        item.saleText = Ui<Text>("Text", Ui("Sale", view));
        canvas.SetActive(true);
        EngineLoop.Frames(2);
        return pay;
    }

    static PayViewController OpenPay(PayRequireModel.PayMode mode)
    {
        // The old controller is captured before loading so the wait can tell the new scene from
        // the old one; Unity's == null is true once that object is destroyed, and also when there
        // was none.
        PayViewController old = Object.FindObjectOfType<PayViewController>();
        telteNia.GameSceneManager.LoadScene("pay", new PayRequireModel(mode));
        RunUntil(() => old == null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "pay");
        return BuildPay();
    }

    /// <summary>
    /// Items come from under contentView in hierarchy order, which is the order the tests index by.
    /// </summary>
    static PayItem[] Items(PayViewController pay) => pay.contentView.GetComponentsInChildren<PayItem>();

    // Coin packs are bought with diamonds (purchase/{id}); one that costs more diamonds than
    // owned offers the diamond tab instead.
    [Fact]
    public void CoinPacksBoughtWithDiamonds()
    {
        // This grant adds 60 diamonds. The coin balance is expected to rise by 550 to 1050, so it
        // starts at 500.
        SignIn((token) => Server.AddFunds(token, 0, 60));
        PayItem[] items = Items(OpenPay(PayRequireModel.PayMode.Coin));

        Assert.Equal(new[] { "Bag of coins", "Box of coins", "Cart of coins" }, items.Select(i => i.titleLabel.text));
        // Only the middle pack shows a sale label; the first pack's Sale object is hidden.
        Assert.Equal("5%", items[1].saleText.text);
        Assert.False(items[0].saleText.transform.parent.gameObject.activeSelf);

        items[1].button.onClick.Invoke();
        // The confirmation is expected to carry the diamond cost and the coin amount: 50 diamonds
        // for 550 coins takes 60 to 10 diamonds and 500 to 1050 coins.
        Confirmation(string.Format(Text(84), 50, "550")).TapConfirm();
        RunUntil(() => CoinManager.Instance.CoinValue == 1050);
        Assert.Equal(10, CoinManager.Instance.DiamondValue);
        Assert.True(Toasted(Text(85)));
        items[0].button.onClick.Invoke();
        // The 10-diamond pack spends the last 10 diamonds for 100 coins, giving 1150 coins and 0
        // diamonds.
        Confirmation(string.Format(Text(84), 10, "100")).TapConfirm();
        RunUntil(() => CoinManager.Instance.CoinValue == 1150);
        Assert.Equal(0, CoinManager.Instance.DiamondValue);

        // With 0 diamonds the third pack gets a different confirmation, and confirming it is
        // expected to switch to the diamond tab with its four packs.
        items[2].button.onClick.Invoke();
        Confirmation(Text(83)).TapConfirm();
        PayItem[] gems = Items(OpenPay(PayRequireModel.PayMode.Gem));
        Assert.Equal(4, gems.Length);
        Reload();
        Assert.Equal(1150, CoinManager.Instance.CoinValue);
        Assert.Equal(0, CoinManager.Instance.DiamondValue);
        Assert.Empty(EngineLoop.Errors);
    }

    // Diamonds are sold for money: an unbound account is asked to bind first; on a desktop an alert
    // says so; the store billing (iOS) answers unpaid, and even when a test has it pay, the server
    // refuses the receipt; the payment plug-in (Android) gets an order and answers nothing. No
    // diamonds are ever added.
    [Fact]
    public void DiamondsGoToBillingWhichAnswersUnpaid()
    {
        SignIn();
        PayItem[] items = Items(OpenPay(PayRequireModel.PayMode.Gem));
        // Diamond packs show a money price, so their price icon is hidden.
        Assert.Equal("¥6", items[0].priceLabel.text);
        Assert.False(items[0].priceImage.gameObject.activeSelf);
        items[0].button.onClick.Invoke();
        // The unbound guest is asked to bind first: cancelling opens the binding view, and
        // confirming on a desktop platform ends in an alert.
        Confirmation(Text(86)).TapCancel();
        Dialog("BindingView");
        items[0].button.onClick.Invoke();
        Confirmation(Text(86)).TapConfirm();
        EngineLoop.Frames(2);
        Assert.Contains(Object.FindObjectsOfType<AlertView>(), a => a.msg == Text(91));

        // The platform switch is undone in finally, so a failing assert cannot leave later tests
        // on iOS or Android.
        try
        {
            EngineSettings.Platform = RuntimePlatform.IPhonePlayer;
            PayViewController pay = OpenPay(PayRequireModel.PayMode.Gem);
            RunUntil(() => Items(pay).Length == 4);
            Items(pay)[3].button.onClick.Invoke();
            Confirmation(Text(86)).TapConfirm();
            // The billing is expected to toast at once and report unpaid only after some frames.
            Assert.True(Toasted(Text(96)));
            RunUntil(() => Toasted(Text(95)));

            // StandInBilling pays the next purchase; the receipt then goes to the server, which is
            // expected to refuse it, and a dialog with that text follows within 600 frames.
            StandInBilling.PayNextPurchase = true;
            Items(pay)[3].button.onClick.Invoke();
            Confirmation(Text(86)).TapConfirm();
            RunUntil(() => Toasted(Text(97)));
            RunUntil(() => Object.FindObjectsOfType<DefalutAlertView>().Any(v => v.content == Text(98)), 600);

            EngineSettings.Platform = RuntimePlatform.Android;
            pay = OpenPay(PayRequireModel.PayMode.Gem);
            Items(pay)[1].button.onClick.Invoke();
            Confirmation(Text(86)).TapConfirm();
            // The condition never holds, so this call only lets frames pass while the Android
            // order is placed and no answer comes.
            EngineLoop.RunUntil(() => false, 30, 2);
        }
        finally
        {
            EngineSettings.Platform = RuntimePlatform.LinuxPlayer;
        }
        // Diamonds stay at 0, both in memory and after the reload.
        Assert.Equal(0, CoinManager.Instance.DiamondValue);
        Reload();
        Assert.Equal(0, CoinManager.Instance.DiamondValue);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>The objects of scene "chest" with their inspector fields.</summary>
    static ChestManager OpenChest()
    {
        LoadScene("chest");
        GameObject canvas = NewScene();
        ChestManager chest = Ui<ChestManager>("Chest", canvas);
        // The five animation stages start hidden; stage 3 holds the Prizes object, and stage 4
        // becoming active is what the test waits for as the end of a draw.
        GameObject panel = chest.AnimationPanel = Ui("AnimationPanel", canvas);
        chest.SpineChests = new[] { Ui<SkeletonGraphic>("CoinBall", panel), Ui<SkeletonGraphic>("GemBall", panel) };
        chest.AnimationPanelObjects = Enumerable.Range(0, 5).Select(i => Ui("Stage" + i, panel)).ToArray();
        foreach (GameObject stage in chest.AnimationPanelObjects)
        {
            stage.SetActive(false);
        }
        Ui("Prizes", chest.AnimationPanelObjects[3]);
        chest.Blink = Ui("Blink", panel).GetComponent<RectTransform>();
        chest.WhiteScreen = Ui<Image>("WhiteScreen", panel);
        chest.moneyTexts = new[] { Ui<Text>("CoinPrice", canvas), Ui<Text>("GemPrice", canvas) };
        GameObject row = Prefab("Prize");
        // One InventoryItem prefab serves every prize row; InventoryArr starts empty.
        InventoryItem prize = chest.itemPrefabs = row.AddComponent<InventoryItem>();
        prize.itemName = Ui<Text>("Name", row);
        prize.count = Ui<Text>("Count", row);
        prize.Image = Ui<Image>("Image", row);
        prize.item = Ui("Token", row);
        prize.tokenImage = Ui<Image>("TokenImage", prize.item);
        chest.InventoryArr = new List<InventoryItem>();
        chest.CoinSprite = NewSprite("coin");
        chest.m_AudioSource = chest.gameObject.AddComponent<AudioSource>();
        // Six copies of one clip fill every sound slot.
        chest.AudioClips = Enumerable.Repeat(Resources.Load<AudioClip>("Audio/ui"), 6).ToArray();
        canvas.SetActive(true);
        EngineLoop.Frames(2);
        return chest;
    }

    // The prices of 111/112 are shown; a diamond draw without diamonds is refused; two coin
    // draws play, post gashapon, charge 100 each and show their prizes, coins credited and chips
    // added, as the server has it.
    [Fact]
    public void CapsuleMachineDrawsAndCreditsPrizes()
    {
        SignIn();
        ChestManager chest = OpenChest();
        // The coin price 100 and the diamond price 10 are expected for ids 111 and 112.
        Assert.Equal("100", chest.moneyTexts[0].text);
        Assert.Equal("10", chest.moneyTexts[1].text);
        // A fresh guest holds no diamonds, so the diamond draw is expected to be refused with a
        // toast and no animation.
        chest.OnDiamondClick(112);
        Assert.True(Toasted("钻石不足！无法扭蛋！"));
        EngineLoop.Frames(5);
        Assert.False(chest.AnimationPanel.activeSelf);

        int coinsWon = 0;
        for (int draw = 0; draw < 2; draw++)
        {
            chest.OnCoinClick(111);
            RunUntil(() => chest.AnimationPanelObjects[4].activeSelf, 600);
            InventoryItem[] shown = chest.InventoryArr.Where(i => i.gameObject.activeSelf).ToArray();
            // Each draw is expected to give three prize units in all.
            Assert.Equal(3, shown.Sum(i => int.Parse(i.count.text)));
            // Each coin prize unit is worth 50 coins: 2 coin units in one draw add 100.
            coinsWon += shown.Where(i => i.itemName.text == "Coins").Sum(i => int.Parse(i.count.text)) * 50;
            chest.OnChestCloseClick();
            Assert.False(chest.AnimationPanel.activeSelf);
        }
        // Two draws cost 200 of the 500 coins. If one coin unit was won in all, coinsWon is 50,
        // the balance is 350 and the chips (item 131) are 5, because the six units not paid out in
        // coins are chips.
        Assert.Equal(500 - 200 + coinsWon, CoinManager.Instance.CoinValue);
        int chips = ItemManager.Instance.itemsDict[131].quantity;
        Assert.Equal(6 - coinsWon / 50, chips);
        Reload();
        Assert.Equal(500 - 200 + coinsWon, CoinManager.Instance.CoinValue);
        Assert.Equal(chips, ItemManager.Instance.itemsDict[131].quantity);
        Assert.Empty(EngineLoop.Errors);
    }

    // Error 1113 (the server holds fewer coins than shown, spent elsewhere) blocks coin draws for
    // the session; nothing is charged.
    [Fact]
    public void BalanceRefusedByServerBlocksThatCurrency()
    {
        SignIn();
        ChestManager chest = OpenChest();
        // The server balance drops by 450 to 50 while the client still shows 500, so the 100-coin
        // draw passes the local check and the server refuses it.
        Server.AddFunds(UserManager.Instance.token, -450, 0);
        chest.OnCoinClick(111);
        RunUntil(() => Toasted("Not enough coins"));
        // After that refusal the next coin draw is stopped on the client at once, without waiting
        // for the server.
        chest.OnCoinClick(111);
        Assert.True(Toasted(Text(153)));
        RunUntil(() => !chest.AnimationPanel.activeSelf, 400);
        // The client balance stays at 500 because nothing was charged.
        Assert.Equal(500, CoinManager.Instance.CoinValue);
        Assert.Empty(EngineLoop.Errors);
    }
}
