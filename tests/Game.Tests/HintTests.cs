using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HintTests : GameTest
{

    static string Text(int id)
    {
        return LanguageManager.Instance.Get(id);
    }

    static PlayScene Open(string level)
    {
        PlayScene scene = PlayScene.Open(level);
        GameManager.Instance.SelectLanguage = GameManager.Language.English;
        EngineLoop.Frame();
        return scene;
    }

    /// <summary>The hint button opens the buy dialog (the price shown) when a hint can be bought.</summary>
    static BuyTipsController OpenBuyDialog(PlayScene scene)
    {
        scene.ButtonPanel.OnTipsClick();
        BuyTipsController buy = null;
        RunUntil(() => (buy = Object.FindObjectOfType<BuyTipsController>()) != null && buy.Count.text == "20");
        return buy;
    }

    [Fact]
    public void BoughtHintPlaysTheSolutionThenResetsTheWorkspace()
    {
        PlayScene scene = Open("1-2");
        int coins = CoinManager.Instance.CoinValue;
        BuyTipsController buy = OpenBuyDialog(scene);
        EngineLoop.Run(() => buy.OnBuyClick());

        // Paid 20 coins; the hint (move, jump, move) plays with the tip icon following character 0.
        TipActionIcon icon = null;
        RunUntil(() => (icon = Object.FindObjectOfType<TipActionIcon>()) != null);
        Assert.Null(Object.FindObjectOfType<BuyTipsController>());
        Assert.Equal(coins - 20, CoinManager.Instance.CoinValue);
        Assert.True(scene.Config.TipsFlag);
        Assert.Equal(GameConfig.GameState.Tip, scene.Config.gameState);
        Assert.Same(scene.Builder.characters[0].characterCell.gameObject, icon.target);
        Vector3 start = scene.Builder.characters[0].characterCell.transform.localPosition;

        // A second hint while one plays is refused.
        scene.ButtonPanel.OnTipsClick();
        Assert.True(Toasted(Text(69)));

        RunUntil(() => icon.transform.GetChild(0).GetComponent<Image>().sprite.name == "jump", 3000);
        RunUntil(() => Toasted(Text(61)), 3000);
        Assert.NotEqual(start, scene.Builder.characters[0].characterCell.transform.localPosition);
        Assert.Null(Object.FindObjectOfType<ResultController>());

        // A second later TipFinish rebuilds the world: the icon is gone and play is Normal again.
        RunUntil(() => icon == null);
        Assert.Equal(GameConfig.GameState.Normal, scene.Config.gameState);
        Assert.Equal(start, scene.Builder.characters[0].characterCell.transform.localPosition);

        // The bought hint stays, but not while the player's own program runs.
        scene.Tap("move", "move", "move", "move");
        EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
        RunUntil(() => scene.StartBtn.CheckState(RunStateType.isRunning));
        scene.ButtonPanel.OnTipsClick();
        Assert.True(Toasted(Text(169)));
        Assert.Equal(coins - 20, CoinManager.Instance.CoinValue);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void HintRefusedWithoutCoinsOrHintDataAndAFailedPurchaseClosesTheDialog()
    {
        PlayScene scene = Open("1-2");
        int coins = CoinManager.Instance.CoinValue;

        CoinManager.Instance.CoinValue = 19;
        scene.ButtonPanel.OnTipsClick();
        Assert.True(Toasted("金币不足，无法购买"));
        CoinManager.Instance.CoinValue = coins;

        string hint = scene.Config.gameModel.blockyData;
        scene.Config.gameModel.blockyData = "";
        scene.ButtonPanel.OnTipsClick();
        Assert.True(Toasted(Text(73)));
        scene.Config.gameModel.blockyData = hint;
        EngineLoop.Frames(5);
        Assert.Null(Object.FindObjectOfType<BuyTipsController>());

        // The server holds fewer coins than the game shows: it refuses, and the dialog closes.
        Server.AddFunds(UserManager.Instance.token, 10 - coins, 0);
        BuyTipsController buy = OpenBuyDialog(scene);
        EngineLoop.Run(() => buy.OnBuyClick());
        RunUntil(() => Toasted("Not enough coins"));
        RunUntil(() => Object.FindObjectOfType<BuyTipsController>() == null);
        Assert.False(scene.Config.TipsFlag);
        Assert.Equal(coins, CoinManager.Instance.CoinValue);
        Assert.Empty(EngineLoop.Errors);
    }
}
