/*
 * Drives the back-key components through the engine loop and checks the result after each press.
 * NewBackButton builds an AndroidBackButton for a target scene, and PressBack feeds Escape and
 * then steps frames. Each fact then checks one of three outcomes: which pop-up closed, which
 * confirmation dialog appeared on a canvas, or which scene became active. Dialog looks the
 * DefalutAlertView up again on every call, so each check reads the dialog that is open at that
 * moment. Scene changes are awaited with RunUntil because a load takes several frames.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BackKeyTests : GameTest
{

    /// <summary>
    /// Adding the component to an inactive object holds back its Awake and OnEnable until
    /// activation. By then scene is already set, so those hooks never run with an unset target.
    /// </summary>
    static AndroidBackButton NewBackButton(string scene)
    {
        GameObject go = new GameObject("AndroidBackButton");
        go.SetActive(false);
        AndroidBackButton back = go.AddComponent<AndroidBackButton>();
        back.scene = scene;
        go.SetActive(true);
        return back;
    }

    static void PressBack()
    {
        // Escape is the key Unity maps the Android back key to. One frame lets the component read
        // the key-down, and five more let the dialog or scene load it starts get under way.
        Input.SetKeyDown(KeyCode.Escape);
        EngineLoop.Frame();
        EngineLoop.Frames(5);
    }

    static DefalutAlertView Dialog(string canvas = "Canvas")
    {
        // Searches only under the named canvas and returns null when no dialog is open there,
        // which the cancel check relies on.
        return GameObject.Find(canvas).GetComponentInChildren<DefalutAlertView>();
    }

    static void WaitForScene(string name)
    {
        // Polls the active scene name, with 300 as the limit handed to RunUntil.
        RunUntil(() => SceneManager.GetActiveScene().name == name, 300);
    }

    // In the lobby the back key first closes the open pop-ups, the one on top first, then
    // asks before leaving, and on the confirmation loads its scene.
    [Fact]
    public void BackKeyClosesThePopupThenConfirmsLeavingTheLobby()
    {
        SignInAsGuest();
        LoadTexts(GameManager.Language.English);
        NewCanvas();
        NewBackButton("welcome");
        AlertView popup = AlertViewManager.ShowWithoutTitle("Settings");
        // Picker opens last, so it sits on top and is the one the first press must close.
        AlertView picker = AlertViewManager.ShowWithoutTitle("Language");
        EngineLoop.Frames(3);

        PressBack();
        EngineLoop.Frames(40);
        // Unity's overloaded == reports a destroyed object as null, so the kept references show
        // whether each pop-up closed.
        Assert.True(picker == null);
        Assert.True(popup != null);
        PressBack();
        EngineLoop.Frames(40);
        Assert.True(popup == null);
        // After two presses the scene is unchanged, because a press that closes a pop-up does not
        // also leave.
        Assert.Equal("lobby", SceneManager.GetActiveScene().name);

        PressBack();
        // Only the third press, with no pop-up left, brings up the leave confirmation.
        Assert.Equal("Confirm return?", Dialog().contentText.text);
        Dialog().TapConfirm();
        WaitForScene("welcome");
        Assert.Empty(EngineLoop.Errors);
    }

    // Elsewhere the back key loads its scene at once; on a first scene (no scene set) it asks to
    // quit, and cancelling keeps the game running.
    [Fact]
    public void BackKeyLoadsAtOnceElsewhereAndAsksToQuitOnAFirstScene()
    {
        LoadTexts(GameManager.Language.Chinese);
        SceneManager.LoadScene("handbook");
        NewCanvas();
        NewBackButton("lobby");
        PressBack();
        WaitForScene("lobby");

        NewCanvas();
        // An empty scene name marks a first scene, where the key asks to quit instead of loading.
        NewBackButton("");
        PressBack();
        Assert.Equal("确认关闭?", Dialog().contentText.text);
        Dialog().TapCancel();
        EngineLoop.Frames(40);
        // Cancelling destroys the dialog, so the lookup under Canvas now returns null.
        Assert.Null(Dialog());
        Assert.False(EngineSettings.QuitRequested);

        PressBack();
        // Confirming only raises the quit flag; the active scene stays lobby.
        Dialog().TapConfirm();
        Assert.True(EngineSettings.QuitRequested);
        Assert.Equal("lobby", SceneManager.GetActiveScene().name);
    }

    // BtnBack goes by the last scene (map → home, chapters and shop → lobby, others stay);
    // HomeBtn asks on the blocks canvas before going home.
    [Fact]
    public void BackButtonFollowsTheLastSceneAndHomeButtonConfirms()
    {
        LoadTexts(GameManager.Language.English);
        BtnBack back = new GameObject("BtnBack").AddComponent<BtnBack>();
        GameManager.Instance.lastScene = GameManager.LastScene.Result;
        back.EventHandler();
        EngineLoop.Frames(60);
        // With lastScene Result the handler loads nothing, so after 60 frames the name is still
        // the empty start value.
        Assert.Equal("", SceneManager.GetActiveScene().name);
        GameManager.Instance.lastScene = GameManager.LastScene.Shop;
        back.EventHandler();
        WaitForScene("lobby");
        // A fresh button is needed because loading lobby destroyed the objects of the previous
        // scene.
        back = new GameObject("BtnBack").AddComponent<BtnBack>();
        GameManager.Instance.lastScene = GameManager.LastScene.Map;
        back.EventHandler();
        WaitForScene("home");

        SceneManager.LoadScene("telteNia");
        NewCanvas();
        // The home confirmation is expected under this canvas instead of the default Canvas.
        new GameObject("BlocklyRootCanvas").AddComponent<Canvas>();
        GameObject button = new GameObject("HomeBtn");
        button.AddComponent<Button>();
        button.AddComponent<HomeBtn>();
        // One frame lets HomeBtn start before onClick is invoked.
        EngineLoop.Frame();
        button.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(3);
        Assert.Equal("Go back to the home screen?", Dialog("BlocklyRootCanvas").contentText.text);
        Dialog("BlocklyRootCanvas").TapCancel();
        EngineLoop.Frames(60);
        Assert.Equal("telteNia", SceneManager.GetActiveScene().name);

        button.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(3);
        Dialog("BlocklyRootCanvas").TapConfirm();
        WaitForScene("home");
        Assert.Empty(EngineLoop.Errors);
    }
}
