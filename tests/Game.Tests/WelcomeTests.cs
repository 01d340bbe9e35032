using System.Linq;
using System.Net.Http;
using System.Text;
using LitJson;
using Server;
using Spine.Unity;
using telteNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WelcomeTests : GameTest
{
    // The objects of the "welcome" scene with their inspector fields.
    WelcomeController welcome;

    void OpenWelcome(string sceneObject = null)
    {
        if (sceneObject != null)
        {
            GameSceneManager.setObjectWithSceneBridgeKey("welcome", sceneObject);
        }
        SceneManager.LoadScene("welcome");
        NewCanvas();
        new GameObject("ForceUpdate").AddComponent<ForceUpdateController>();
        GameObject obj = new GameObject("Welcome");
        obj.SetActive(false);
        welcome = obj.AddComponent<WelcomeController>();
        welcome.loginViewPrefab = NewLoginView();
        welcome.continueButton = new GameObject("Continue").AddComponent<Button>();
        Child<Text>(welcome.continueButton.gameObject, "Text");
        welcome.Version = Child<Text>(obj, "Version");
        welcome.m_sprites = new[] { Child<SpineController>(obj, "CH"), Child<SpineController>(obj, "EN") };
        foreach (SpineController sprite in welcome.m_sprites)
        {
            sprite.skeletonGraphic = sprite.gameObject.AddComponent<SkeletonGraphic>();
            sprite.m_startingAnimation = "start";
            sprite.m_endingAnimation = "idle";
            sprite.gameObject.SetActive(false);
        }
        welcome.UnClick = new GameObject("UnClick");
        welcome.UnClick.SetActive(false);
        welcome.m_audioSource = obj.AddComponent<AudioSource>();
        welcome.m_audioSource.clip = Resources.Load<AudioClip>("Audio/bg2");
        welcome.m_audioSource.loop = true;
        obj.SetActive(true);
    }

    /// <summary>The login view prefab: two input fields, their error markers and the login button.</summary>
    static GameObject NewLoginView()
    {
        // Kept under an inactive holder, as a prefab that is not in the scene: its clones are active.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject view = new GameObject("LoginView", typeof(RectTransform));
        view.transform.SetParent(prefabs.transform);
        LoginViewController login = view.AddComponent<LoginViewController>();
        login.accountInputField = Child<InputField>(view, "Account");
        login.passwordInputField = Child<InputField>(view, "Password");
        login.accountError = new GameObject("AccountError");
        login.accountError.transform.SetParent(view.transform);
        login.passwordError = new GameObject("PasswordError");
        login.passwordError.transform.SetParent(view.transform);
        login.accountErrorText = Child<Text>(login.accountError, "Text");
        login.passwordErrorText = Child<Text>(login.passwordError, "Text");
        login.loginButton = Child<Button>(view, "Login");
        return view;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    static string[] Toasts()
    {
        return Object.FindObjectsOfType<ToastView>().Select(t => t.content).ToArray();
    }

    /// <summary>Calls the server directly, as another device of the same player would.</summary>
    static string Post(string token, string path, string json)
    {
        using (HttpClient client = new HttpClient())
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Server.Url + path.TrimStart('/'));
            if (token != null)
            {
                request.Headers.Add("Authorization", "Bearer " + token);
            }
            request.Content = new StringContent(json ?? "", Encoding.UTF8, "application/json");
            HttpResponseMessage response = client.Send(request);
            Assert.True(response.IsSuccessStatusCode, path);
            return response.Content.ReadAsStringAsync().Result;
        }
    }

    static string NewUser()
    {
        return JsonMapper.ToObject(Post(null, "/api/teltenia/users", null))["token"].ToString();
    }

    static bool InScene(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    // The saved language picks the texts and the character, the version check against the
    // server shows a notice that can be closed, the version label and the welcome-back toast with the
    // saved name are shown, the scene's music plays.
    [Fact]
    public void WelcomeShowsVersionAndWelcomesBack()
    {
        PlayerPrefs.SetInt("SelectLanguage", 2);
        PlayerPrefs.SetInt(AudioManager.music_switch, 1);
        UserManager.Instance.username = "小明-Ming";
        Server.CurrentVersion = "1.2.0";
        try
        {
            OpenWelcome();
            RunUntil(() => welcome.Version.text == "V1.0.0");
            Assert.Equal(new[] { "Welcome back, Ming" }, Toasts());
            Assert.Equal("Ming", welcome.m_username);
            Assert.Equal(GameManager.Language.English, GameManager.Instance.SelectLanguage);
            Assert.True(welcome.m_sprites[1].gameObject.activeSelf);
            Assert.False(welcome.m_sprites[0].gameObject.activeSelf);
            RunUntil(() => Object.FindObjectOfType<AlertView>() != null);
            EngineLoop.Frames(2);
        }
        finally
        {
            Server.CurrentVersion = "1.0.0";
        }

        AlertView notice = Object.FindObjectOfType<AlertView>();
        Assert.Equal("A new version is available", notice.msg);
        Assert.True(notice.closeButton.activeSelf);
        notice.TapClose();
        RunUntil(() => notice == null);
        Assert.True(welcome.m_audioSource.isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    // With no saved user the guest button creates one; the profile loads and the lobby opens.
    [Fact]
    public void GuestSignsUpAndReachesLobby()
    {
        OpenWelcome();
        RunUntil(() => welcome.Version.text == "V1.0.0");
        Assert.Null(welcome.m_username);

        welcome.OnVistorClick();
        Assert.True(welcome.UnClick.activeSelf);
        RunUntil(() => InScene("lobby"));

        Assert.False(string.IsNullOrEmpty(UserManager.Instance.token));
        Assert.StartsWith("游客", UserManager.Instance.username);
        Assert.Equal(500, CoinManager.Instance.CoinValue);
        Assert.Equal(1, AvatarManager.Instance.avatarDict[21001].avatarStatus);
        Assert.Equal(3, AvatarManager.Instance.avatarDict[21002].avatarStatus);
        Assert.Equal(GameManager.Character.LDH, GameManager.Instance.currentCharacter);
        Assert.Equal(5, ShopManager.Instance.SkinIndex[1001].status);
        Assert.Equal(2, SectionManager.Instance.SectionIndex.Count);
        Assert.Empty(EngineLoop.Errors);
    }

    // The login view refuses a bad number and an empty password without a request; a wrong pair
    // shows the server's message; the right pair signs in and opens the lobby.
    [Fact]
    public void PhoneLoginRefusesBadInputThenSignsIn()
    {
        PlayerPrefs.SetInt("SelectLanguage", 2);
        string phone = "13800000001";
        string token = NewUser();
        Post(token, "/api/teltenia/captchas", "{\"phoneNumber\":\"" + phone + "\"}");
        Post(token, "/api/teltenia/users/bind/phone", "{\"phoneNumber\":\"" + phone + "\",\"password\":\"secret1\",\"captcha\":\"" + Server.LastCaptcha(phone) + "\"}");
        OpenWelcome();
        RunUntil(() => welcome.Version.text == "V1.0.0");

        welcome.OnLoginClick();
        EngineLoop.Frames(2);
        LoginViewController login = Object.FindObjectOfType<LoginViewController>();
        login.accountInputField.text = "1380000000";
        login.passwordInputField.text = "secret1";
        login.Login();
        login.accountInputField.text = "23800000001";
        login.Login();
        login.accountInputField.text = phone;
        login.passwordInputField.text = "";
        login.Login();
        Assert.Equal(new[] { "Please enter an 11-digit phone number", "Invalid phone number", "Please enter a password" }, Toasts());
        Assert.True(login.loginButton.interactable);

        login.passwordInputField.text = "wrong12";
        login.Login();
        Assert.False(login.loginButton.interactable);
        RunUntil(() => login.loginButton.interactable);
        Assert.Contains("Wrong phone number or password", Toasts());

        login.passwordInputField.text = "secret1";
        login.Login();
        RunUntil(() => InScene("lobby"));
        Assert.True(UserManager.Instance.isBound);
        Assert.NotEqual(token, UserManager.Instance.token);
        Assert.Empty(EngineLoop.Errors);
    }

    // The welcome scene, other branches: after a logout (scene object "true", texts already
    // loaded) the login view opens at once and the welcome-back toast is held back; a version
    // below the server's minimum gets a dialog that can't be closed.
    [Fact]
    public void OldVersionMustUpdateAndLoginOpensAtOnce()
    {
        OpenWelcome();
        RunUntil(() => welcome.Version.text == "V1.0.0");
        welcome.OnVistorClick();
        RunUntil(() => InScene("lobby"));
        Server.MinimumVersion = "1.1.0";
        try
        {
            OpenWelcome("true");
            RunUntil(() => Object.FindObjectsOfType<AlertView>().Length == 2);
            EngineLoop.Frames(2);
        }
        finally
        {
            Server.MinimumVersion = "1.0.0";
        }

        Assert.Null(GameSceneManager.GetCurrentSceneObject());
        Assert.NotNull(Object.FindObjectOfType<LoginViewController>());
        Assert.Empty(Toasts());
        AlertView update = Object.FindObjectsOfType<AlertView>().Single(a => a.content == null);
        Assert.Equal("当前版本过旧，请更新后再使用", update.msg);
        Assert.False(update.closeButton.activeSelf);
        update.TapClose();
        EngineLoop.Frames(30);
        Assert.True(update != null);
        Assert.True(welcome.m_sprites[0].gameObject.activeSelf);
        // A caller that asks to be told when the opening animation ends is told.
        bool told = false;
        welcome.m_sprites[0].CompleteAction = () => told = true;
        welcome.m_sprites[0].OnPointerClick(null);
        RunUntil(() => told);
        Assert.Empty(EngineLoop.Errors);
    }

    // HttpRequest: an error body's message is toasted in the chosen language and the caller gets
    // (body, null); without a failure callback nothing is shown; no answer toasts text 66 and hands
    // (body, ""); 401 hands the server's message and goes back to "welcome".
    [Fact]
    public void ErrorBodiesAreToastedAndUnknownTokenGoesToWelcome()
    {
        OpenWelcome();
        RunUntil(() => welcome.Version.text == "V1.0.0");
        SceneManager.LoadScene("lobby");
        NewCanvas();
        string got = null, message = "unset";
        JsonData wrong = new JsonData();
        wrong["phoneNumber"] = "13900000000";
        wrong["password"] = "nope";
        HttpRequest.Instance.POST("/api/teltenia/users/login", wrong, false, null, (e, m) => { got = e; message = m; });
        RunUntil(() => got != null);
        Assert.Contains("\"error_code\"", got);
        Assert.Null(message);
        Assert.Equal(new[] { "手机号或密码错误" }, Toasts());

        GameManager.Instance.SelectLanguage = GameManager.Language.English;
        HttpRequest.Instance.POST("/api/teltenia/users/login", wrong, true);
        GameObject loading = AlertViewManager.loadingView;
        RunUntil(() => loading == null);
        Assert.DoesNotContain("Wrong phone number or password", Toasts());

        EngineSettings.ServerUrl = "http://127.0.0.1:" + GameServer.FreePort() + "/";
        got = null;
        HttpRequest.Instance.GET("/api/teltenia/user", false, null, (e, m) => { got = e; message = m; });
        RunUntil(() => got != null);
        Assert.Equal("", message);
        Assert.Contains("Network error, please try again later", Toasts());

        EngineSettings.ServerUrl = Server.Url;
        UserManager.Instance.token = "stale";
        got = null;
        HttpRequest.Instance.GET("/api/teltenia/user", false, null, (e, m) => { got = e; message = m; });
        RunUntil(() => got != null);
        Assert.Equal("登录已失效，请重新登录", message);
        Assert.Contains("Not logged in: missing or unknown token", Toasts());
        RunUntil(() => InScene("welcome"));
        Assert.Empty(EngineLoop.Errors);
    }

    // GameManager.GetUserInfo: a saved login whose token the server no longer knows drops the
    // saved name, shows the server's message and returns to "welcome".
    [Fact]
    public void ContinueWithStaleLoginReturnsToWelcome()
    {
        PlayerPrefs.SetInt("SelectLanguage", 2);
        UserManager.Instance.username = "小明-Ming";
        UserManager.Instance.token = "stale";
        OpenWelcome();
        RunUntil(() => welcome.Version.text == "V1.0.0");

        welcome.OnVistorClick();
        Assert.False(welcome.continueButton.interactable);
        Assert.Equal("Loading...", welcome.continueButton.GetComponentInChildren<Text>().text);
        RunUntil(() => Toasts().Contains("Not logged in: missing or unknown token"));
        Assert.Equal("", UserManager.Instance.username);
        RunUntil(() => welcome == null);
        Assert.Equal("welcome", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }

    // GetUserInfo loads the managers in order: items before the coin manager writes the owned counts
    // onto them, the levels' stars after, the shop last, and the lobby a second after that.
    [Fact]
    public void ManagersLoadInOrderThenLobby()
    {
        NewCanvas();
        string token = NewUser();
        Post(token, "/api/teltenia/purchase/101", "{\"quantity\":2}");
        Post(token, "/api/teltenia/level", "{\"levelId\":\"1-1\",\"tasks\":[1,2,3]}");
        UserManager.Instance.token = token;

        GameManager.Instance.GetUserInfo();
        RunUntil(() => ShopManager.Instance.SkinIndex != null && GameManager.Instance.currentSkin == "1001");
        Assert.Equal(2, ItemManager.Instance.itemsDict[101].quantity);
        Assert.Equal(0, ItemManager.Instance.itemsDict[111].quantity);
        Assert.Equal(490, CoinManager.Instance.CoinValue);
        Assert.Equal(3, SectionManager.Instance.ownStars);
        Assert.Equal(2, AvatarManager.Instance.avatarDict[21002].avatarStatus);
        Assert.Equal(3, AvatarManager.Instance.avatarDict[21003].avatarStatus);
        Assert.False(InScene("lobby"));
        EngineLoop.Frames(40);
        Assert.False(InScene("lobby"));
        RunUntil(() => InScene("lobby"));
        Assert.Empty(EngineLoop.Errors);
    }
}
