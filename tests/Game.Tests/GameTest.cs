using System;
using System.Collections;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine's part for every test: a fresh engine (no objects, an empty persistent folder, input
/// at rest) and the game server stand-in on a free loopback port, which every web request goes to.
/// </summary>
public abstract class GameTest : IDisposable
{
    static GameServer server;

    protected static GameServer Server
    {
        get
        {
            if (server == null)
            {
                server = GameServer.Start(0);
            }
            return server;
        }
    }

    protected GameTest()
    {
        EngineLoop.Reset();
        Input.ResetInput();
        EventSystem.SetPointerOverGameObject(false);
        EngineSettings.Quiet = true;
        EngineSettings.PersistentPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        EngineSettings.ServerUrl = Server.Url;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    /// <summary>The canvas that pop-ups, toasts and loading views are put on.</summary>
    protected static GameObject NewCanvas()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    /// <summary>
    /// Signs in as a new guest the way the welcome screen does (POST users, then
    /// GameManager.GetUserInfo) and runs frames until the lobby opens.
    /// </summary>
    protected static void SignInAsGuest()
    {
        if (GameObject.Find("Canvas") == null)
        {
            NewCanvas();
        }
        HttpRequest.Instance.POST("/api/teltenia/users", null, false, (text) =>
        {
            UserManager.Instance.token = LitJson.JsonMapper.ToObject(text)["token"].ToString();
            GameManager.Instance.GetUserInfo();
        });
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "lobby");
    }

    /// <summary>What the welcome scene does first: the language and its texts.</summary>
    protected static void LoadTexts(GameManager.Language language)
    {
        GameManager.Instance.SelectLanguage = language;
        bool done = false;
        LanguageManager.Instance.StartCoroutine(Then(LanguageManager.Instance.LoadData(), () => done = true));
        RunUntil(() => done);
    }

    /// <summary>Runs the coroutine, then next.</summary>
    protected static IEnumerator Then(IEnumerator first, Action next)
    {
        yield return first;
        next();
    }

    /// <summary>True while a toast with this text is shown.</summary>
    protected static bool Toasted(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<ToastView>().Any(t => t.content == text);
    }

    /// <summary>Runs frames, giving real time to web requests and delays, until cond holds.</summary>
    protected static void RunUntil(Func<bool> cond, int maxFrames = 2000)
    {
        Assert.True(EngineLoop.RunUntil(cond, maxFrames, 2), "the condition was not reached");
    }
}

/// <summary>Taps a dialog's buttons through their own click event, as a player does.</summary>
public static class DialogTaps
{
    public static void TapConfirm(this DefalutAlertView view) => Tap(view, "ConfirmButton");

    public static void TapCancel(this DefalutAlertView view) => Tap(view, "CancelButton");

    public static void TapClose(this AlertView view) => view.closeButton.GetComponent<Button>().onClick.Invoke();

    static void Tap(DefalutAlertView view, string button) => view.transform.Find(button).GetComponent<Button>().onClick.Invoke();
}
