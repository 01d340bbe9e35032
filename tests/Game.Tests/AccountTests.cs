/*
 * Drives the account, settings, lobby and audio screens through their public handlers and checks
 * what they show, toast, save and which scene they load. Each test first signs in a fresh guest
 * through the game's own HTTP client (SignIn), reaching the server's REST endpoints to prepare
 * tasks, a bound phone or a chosen character. It then builds the screen's prefabs in code, with
 * only the child objects and fields the controllers read, and advances the engine frame by frame
 * until the expected state appears. The shared GameTest base supplies the frame loop, toasts,
 * canvas and text loading, and every test ends by requiring that no engine errors were logged.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using LitJson;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Bind phone, profile/avatar/logout, settings and language, lobby; AudioManager's
/// switches and the music per scene.
/// </summary>
public class AccountTests : GameTest
{
    /// <summary>
    /// Inactive holder for every prefab this test builds; xUnit creates a new class instance per
    /// test, so each test starts with its own holder.
    /// </summary>
    GameObject prefabs;

    // ---------------------------------------------------------------- the engine's part

    /// <summary>An object under an inactive holder: a prefab that Instantiate clones live.</summary>
    GameObject Prefab(string name)
    {
        // The holder is made once, on the first prefab of the test.
        if (prefabs == null)
        {
            prefabs = new GameObject("prefabs");
            // Because the holder is inactive, objects parented under it stay inactive and their
            // components' Awake and Start wait; a clone made by Instantiate is not under the
            // holder, so it comes up live.
            prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(prefabs.transform);
        go.AddComponent<RectTransform>();
        return go;
    }

    /// <summary>
    /// Adds a named child object carrying one component; the controllers and the tests later look
    /// some of these children up by name, such as "Button", "Desc" or "Background/Image".
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    static Sprite NewSprite(string name)
    {
        // A 2 by 2 sprite whose name is what the asserts compare, since these sprites have no
        // other content.
        Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }



    /// <summary>
    /// Looks a text up by its id in the currently loaded language table, so the expected strings
    /// follow whatever LoadTexts loaded.
    /// </summary>
    static string Text(int id)
    {
        return LanguageManager.Instance.Get(id);
    }

    /// <summary>A request of the game's own client, run until it answers; failures give null.</summary>
    static string Post(string url, JsonData body)
    {
        // Both callbacks set done, so the wait below ends on success and on failure; only success
        // fills reply, which is why a failed request returns null.
        string reply = null;
        bool done = false;
        HttpRequest.Instance.POST(url, body, false, text => { reply = text; done = true; }, (e, m) => done = true);
        // Advances the engine until either callback has run.
        RunUntil(() => done);
        return reply;
    }

    /// <summary>
    /// The first scenes' part (audio switches, Chinese texts), then a new guest, with the tasks of
    /// level 1-1 finished, a bound phone and a character when asked, signed in through
    /// GameManager.GetUserInfo: the lobby is active with a new canvas.
    /// </summary>
    static void SignIn(int tasks = 0, string phone = null, int character = 0, int skin = 0)
    {
        // Turns the music and sound switches on before anything plays, as the first scenes do.
        AudioManager.Instance.SetupAudio();
        LoadTexts(GameManager.Language.Chinese);
        NewCanvas();
        // Posting to the users endpoint with no body creates a guest; its token is stored so later
        // calls act as that user.
        UserManager.Instance.token = JsonMapper.ToObject(Post("/api/teltenia/users", null))["token"].ToString();
        if (tasks > 0)
        {
            // Reports level 1-1 as finished with one block; the tasks array is added separately.
            JsonData level = JsonMapper.ToObject("{\"levelId\":\"1-1\",\"action\":1,\"block\":1,\"behavior\":0,\"blocks\":1}");
            // Builds the task list 1..tasks through JSON, so tasks = 3 gives [1,2,3] as a JsonData
            // array.
            level["tasks"] = JsonMapper.ToObject(JsonMapper.ToJson(Enumerable.Range(1, tasks).ToArray()));
            Assert.NotNull(Post("/api/teltenia/level", level));
        }
        if (phone != null)
        {
            // A captcha must be requested first; the server's last captcha for that number is then
            // read back and sent with the binding.
            Post("/api/teltenia/captchas", new JsonData { ["phoneNumber"] = phone });
            Assert.NotNull(Post("/api/teltenia/users/bind/phone", new JsonData
            {
                ["captcha"] = Server.LastCaptcha(phone), ["phoneNumber"] = phone, ["password"] = "abc123"
            }));
        }
        if (character > 0)
        {
            // Sets the character and skin the lobby will display, for example character 11 with
            // skin 1102.
            Assert.NotNull(Post("/api/teltenia/skins/use", new JsonData { ["characterId"] = character, ["skinId"] = skin }));
        }
        // Fetching the user info is what moves the game into the lobby scene.
        GameManager.Instance.GetUserInfo();
        RunUntil(() => SceneManager.GetActiveScene().name == "lobby");
        // The scene load replaces the previous canvas, so a new one is made for the dialogs the
        // test opens.
        NewCanvas();
    }

    static string NewPhone()
    {
        // An 11-digit number starting with 13; Next excludes its upper bound, so 123456789 gives
        // "13123456789", and a fresh number keeps each binding unique on the server.
        return "13" + new System.Random().Next(100000000, 999999999);
    }

    /// <summary>The lobby's ImageManager with the three avatars' sprites.</summary>
    static void AvatarSprites()
    {
        ImageManager images = new GameObject("ImageManager").AddComponent<ImageManager>();
        // The sprite lists are private and set by reflection; the sprite names match avatar ids,
        // so an assert on a sprite's name tells which avatar is shown.
        typeof(ImageManager).GetField("AvatarSpriteList", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(images, new[] { NewSprite("21001"), NewSprite("21002"), NewSprite("21003") });
        // The chips list is set to an empty array rather than left unset.
        typeof(ImageManager).GetField("ChipsSpriteList", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(images, new Sprite[0]);
    }

    /// <summary>
    /// The lobby's user button and its profile prefab, which holds the binding form, the logout
    /// confirmation and the avatar picker.
    /// </summary>
    UserButton NewUserButton()
    {
        // The avatar sprites must exist before the button's Start picks its head image.
        AvatarSprites();
        GameObject profile = Prefab("UserInfoView");
        UserInfoView info = profile.AddComponent<UserInfoView>();
        info.UID = Child<Text>(profile, "UID");
        info.userName = Child<Text>(profile, "Name");
        info.userHead = Child<Image>(profile, "Head");
        info.btnLabel = Child<Text>(Child<Button>(profile, "Button").gameObject, "Label");

        GameObject binding = Prefab("BindingView");
        BindingViewController bind = binding.AddComponent<BindingViewController>();
        bind.accountInputField = Child<InputField>(binding, "Account");
        bind.passwordGameObject = new GameObject("PasswordRow");
        bind.passwordGameObject.transform.SetParent(binding.transform);
        bind.passwordInputField = Child<InputField>(bind.passwordGameObject, "Password");
        bind.captchaInputField = Child<InputField>(binding, "Captcha");
        bind.accountErrorText = Child<Text>(binding, "AccountError");
        bind.passwordErrorText = Child<Text>(binding, "PasswordError");
        bind.captchaErrorText = Child<Text>(binding, "CaptchaError");
        // Each error hint is both a Text and the object the controller shows or hides, so the two
        // fields point at the same object.
        bind.accountError = bind.accountErrorText.gameObject;
        bind.passwordError = bind.passwordErrorText.gameObject;
        bind.captchaError = bind.captchaErrorText.gameObject;
        bind.captchaButton = Child<Button>(binding, "CaptchaButton");
        bind.captchaButtonText = Child<Text>(bind.captchaButton.gameObject, "Text");
        bind.vellelorServiceToggle = Child<Toggle>(binding, "Agreement");
        bind.bindingButton = Child<Button>(binding, "Button");
        bind.bindingSuccessViewPrefab = Prefab("BindingSuccess");
        Child<Text>(bind.bindingSuccessViewPrefab, "Desc");
        Child<Button>(bind.bindingSuccessViewPrefab, "Button");
        // The binding, logout and avatar forms are prefabs of the profile, so they are cloned only
        // when the profile opens them.
        info.bindingViewPrefab = binding;

        info.quitViewPrefab = Prefab("QuitView");
        Child<Button>(info.quitViewPrefab, "Button");

        GameObject picker = Prefab("AvatarSelectView");
        AvatarSelectViewController select = picker.AddComponent<AvatarSelectViewController>();
        select.headItemContent = Child<RectTransform>(picker, "Content").gameObject;
        Child<Button>(picker, "Button");
        GameObject cell = Prefab("AvatarItem");
        AvatarItem item = cell.AddComponent<AvatarItem>();
        item.headImage = Child<Image>(cell, "Head");
        item.skinHeadBackGroundImage = cell.AddComponent<Image>();
        item.HighLightBGImage = NewSprite("highlight");
        item.NormalBGImage = NewSprite("normal");
        // The selection mark is a separate child so its activeSelf shows which cell holds the used
        // avatar.
        item.selet_icon = Child<Image>(cell, "Selected").gameObject;
        item.button = cell.AddComponent<Button>();
        select.headItemPrefab = cell;
        info.headSelectViewPrefab = picker;

        GameObject lobbyButton = new GameObject("UserButton");
        UserButton button = lobbyButton.AddComponent<UserButton>();
        button.userHeadImg = Child<Image>(lobbyButton, "Head");
        button.userNameText = Child<Text>(lobbyButton, "Name");
        button.userViewPrefab = profile;
        // Two frames let the button's Start run, which fills its head image and name from the
        // signed-in user.
        EngineLoop.Frames(2);
        return button;
    }

    /// <summary>Opens the profile from the lobby's user button and waits for its dialog.</summary>
    static UserInfoView OpenProfile(UserButton button)
    {
        button.HandlerButton();
        EngineLoop.Frames(30);
        // Single fails the test if the profile did not open or opened twice.
        return UnityEngine.Object.FindObjectsOfType<UserInfoView>().Single();
    }

    /// <summary>The settings content: version label, music and sound toggles, language picker prefab.</summary>
    GameObject SettingView()
    {
        GameObject view = Prefab("SettingView");
        SettingViewController settings = view.AddComponent<SettingViewController>();
        settings.versionLabel = Child<Text>(view, "Version");
        settings.musicToggle = Child<Toggle>(view, "Music");
        settings.audioToggle = Child<Toggle>(view, "Sound");
        // The settings controller swaps the sprite of each toggle's Background/Image, so both
        // toggles need that path.
        foreach (Toggle toggle in new[] { settings.musicToggle, settings.audioToggle })
        {
            GameObject background = new GameObject("Background");
            background.transform.SetParent(toggle.transform);
            Child<Image>(background, "Image");
        }
        settings.musicNormal = NewSprite("musicOn");
        settings.musicDiabale = NewSprite("musicOff");
        settings.audioNormal = NewSprite("soundOn");
        settings.audioDiabale = NewSprite("soundOff");
        GameObject languages = Prefab("LanguageView");
        LanguageController picker = languages.AddComponent<LanguageController>();
        ToggleGroup group = languages.AddComponent<ToggleGroup>();
        picker.chineseToggle = Child<Toggle>(languages, "Chinese");
        picker.englishToggle = Child<Toggle>(languages, "English");
        // Both toggles share a group, so turning English on turns Chinese off and raises the value
        // change the picker reacts to.
        picker.chineseToggle.group = group;
        picker.englishToggle.group = group;
        settings.selectLanguagePrefab = languages;
        return view;
    }

    static SpineController LanguageSprite(GameObject parent, string name)
    {
        SpineController sprite = Child<SpineController>(parent, name);
        // The Spine graphic and its object start off, leaving it to the welcome controller to turn
        // on the one for the current language.
        sprite.skeletonGraphic = sprite.gameObject.AddComponent<SkeletonGraphic>();
        sprite.skeletonGraphic.enabled = false;
        sprite.gameObject.SetActive(false);
        return sprite;
    }

    /// <summary>The welcome scene's objects: its controller with its own music and the version check.</summary>
    WelcomeController Welcome()
    {
        NewCanvas();
        new GameObject("ForceUpdate").AddComponent<ForceUpdateController>();
        GameObject go = new GameObject("Welcome");
        // The object stays inactive while its fields are wired, so the controller's Awake and
        // Start only run after SetActive(true) with every reference set.
        go.SetActive(false);
        WelcomeController welcome = go.AddComponent<WelcomeController>();
        welcome.Version = Child<Text>(go, "Version");
        welcome.continueButton = Child<Button>(go, "Continue");
        Child<Text>(welcome.continueButton.gameObject, "Text");
        welcome.UnClick = new GameObject("UnClick");
        welcome.m_audioSource = go.AddComponent<AudioSource>();
        welcome.m_audioSource.clip = Resources.Load<AudioClip>("Audio/bg1");
        welcome.m_audioSource.loop = true;
        welcome.m_sprites = new[] { LanguageSprite(go, "Chinese"), LanguageSprite(go, "English") };
        welcome.loginViewPrefab = Prefab("LoginView");
        welcome.loginViewPrefab.AddComponent<LoginViewController>();
        welcome.settingViewPrefab = SettingView();
        // Activation starts the welcome's own music check, language sprites and version check;
        // three frames let Start finish.
        go.SetActive(true);
        EngineLoop.Frames(3);
        return welcome;
    }

    static AudioSource Music()
    {
        // The music source is the AudioSource on the AudioManager's own object, separate from the
        // welcome screen's source.
        return AudioManager.Instance.GetComponent<AudioSource>();
    }

    // ---------------------------------------------------------------- the screens

    // The profile of an unbound guest opens the binding form; bad fields are refused with their
    // hints; the captcha shows the password row and cools the button down 60 s; binding succeeds.
    [Fact]
    public void GuestBindsPhoneFromProfile()
    {
        SignIn();
        UserInfoView profile = OpenProfile(NewUserButton());
        // An unbound guest's profile button carries text 87 and leads to the binding form.
        Assert.Equal(Text(87), profile.btnLabel.text);
        profile.HandleButton();
        EngineLoop.Frames(30);
        BindingViewController bind = UnityEngine.Object.FindObjectOfType<BindingViewController>();
        // Unity's == reports a destroyed object as null, so this proves the profile closed when
        // the binding form opened.
        Assert.True(profile == null);
        Assert.False(bind.passwordGameObject.activeSelf);

        // Each refusal below is matched only by its toast: empty account, an account the test
        // expects refused, then a valid number bound without a captcha.
        bind.Binding();
        Assert.True(Toasted(Text(123)));
        bind.accountInputField.text = "23456789012";
        bind.GetCAPTCHA();
        Assert.True(Toasted(Text(124)));
        string phone = NewPhone();
        bind.accountInputField.text = phone;
        bind.Binding();
        Assert.True(Toasted(Text(162)));

        // A valid number gets a captcha; the password row appears only after that succeeds.
        bind.GetCAPTCHA();
        RunUntil(() => Toasted(Text(131)));
        Assert.True(bind.passwordGameObject.activeSelf);
        EngineLoop.Frames(50);
        Assert.False(bind.captchaButton.interactable);
        Assert.Equal("60", bind.captchaButtonText.text);
        float asked = Time.time;
        // Waits for the cooldown to end; the measured time between 60 and 63 seconds shows the
        // button locks for about 60 s and then restores its label.
        Assert.True(EngineLoop.RunUntil(() => bind.captchaButton.interactable, 4000));
        Assert.InRange(Time.time - asked, 60f, 63f);
        Assert.Equal(Text(119), bind.captchaButtonText.text);

        bind.captchaInputField.text = Server.LastCaptcha(phone);
        // A four-character password is refused with text 127; abc123 passes but the agreement
        // toggle is still off, giving text 130.
        bind.passwordInputField.text = "abc1";
        bind.Binding();
        Assert.True(Toasted(Text(127)));
        bind.passwordInputField.text = "abc123";
        bind.Binding();
        Assert.True(Toasted(Text(130)));
        bind.vellelorServiceToggle.isOn = true;
        bind.Binding();
        RunUntil(() => UserManager.Instance.isBound);
        EngineLoop.Frames(30);
        // After a successful binding the form is destroyed and a success view shows text 79 in its
        // Desc child.
        Assert.True(bind == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.name == "Desc" && t.text == Text(79));
        // Logging in through the API with the new number and password proves the server stored the
        // binding.
        Assert.NotNull(Post("/api/teltenia/users/login", new JsonData { ["phoneNumber"] = phone, ["password"] = "abc123" }));
        Assert.Empty(EngineLoop.Errors);
    }

    // The profile shows UID, name and avatar; a locked avatar is refused, an unlocked one is
    // used and the lobby button follows; logout clears the saved user and opens "welcome".
    [Fact]
    public void ProfilePicksAvatarAndLogsOut()
    {
        // Three finished tasks and a bound phone leave avatar 21002 unlocked and 21003 locked, as
        // the steps below expect.
        SignIn(tasks: 3, phone: NewPhone());
        UserButton button = NewUserButton();
        Assert.Equal("21001", button.userHeadImg.sprite.name);
        UserInfoView profile = OpenProfile(button);
        Assert.Equal(UserManager.Instance.UID, profile.UID.text);
        Assert.StartsWith("游客", profile.userName.text);
        Assert.Equal("21001", profile.userHead.sprite.name);

        profile.HandlerHeadSelectButton();
        EngineLoop.Frames(30);
        AvatarSelectViewController picker = UnityEngine.Object.FindObjectOfType<AvatarSelectViewController>();
        AvatarItem[] cells = AvatarSelectViewController.avatarItemModelList.ToArray();
        // The picker lists one cell per avatar sprite, in sprite order, and marks the avatar in
        // use.
        Assert.Equal(new[] { 21001, 21002, 21003 }, cells.Select(c => c.data.avatarId));
        Assert.True(cells[0].selet_icon.activeSelf);

        // Confirming the third avatar is refused with a toast and leaves 21001 in use, status 1.
        cells[2].HandlerButton();
        picker.HandlerButton();
        RunUntil(() => Toasted("头像未解锁"));
        Assert.Equal(1, AvatarManager.Instance.avatarDict[21001].avatarStatus);

        // Selecting a cell highlights its background before anything is confirmed.
        cells[1].HandlerButton();
        Assert.Equal("highlight", cells[1].skinHeadBackGroundImage.sprite.name);
        picker.HandlerButton();
        // Once confirmed, the new avatar is in use (status 1) and the old one drops to unlocked
        // (status 2); the marks and the lobby button follow.
        RunUntil(() => AvatarManager.Instance.avatarDict[21002].avatarStatus == 1);
        Assert.Equal(2, AvatarManager.Instance.avatarDict[21001].avatarStatus);
        Assert.True(cells[1].selet_icon.activeSelf);
        Assert.False(cells[0].selet_icon.activeSelf);
        Assert.Equal("21002", button.userHeadImg.sprite.name);
        picker.transform.Find("Button").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(30);
        // The picker's close button destroys it, which == null detects.
        Assert.True(picker == null);

        profile = OpenProfile(button);
        // For a bound user the profile button carries text 143 and opens the logout confirmation
        // instead of the binding form.
        Assert.Equal(Text(143), profile.btnLabel.text);
        profile.HandleButton();
        EngineLoop.Frames(2);
        // Confirming logout clears the saved token and user name and loads the welcome scene.
        GameObject.Find("QuitView(Clone)").transform.Find("Button").GetComponent<Button>().onClick.Invoke();
        RunUntil(() => SceneManager.GetActiveScene().name == "welcome");
        Assert.Equal("", PlayerPrefs.GetString("token"));
        Assert.Equal("", UserManager.Instance.username);
        Assert.Empty(EngineLoop.Errors);
    }

    // The lobby's settings switch music and sound (saved and applied), pick English (saved,
    // dialog closed) and log out to the welcome screen, which reads the language back and opens
    // the login view.
    [Fact]
    public void SettingsSwitchAudioPickLanguageAndLogOut()
    {
        SignIn();
        LobbyContoller lobby = new GameObject("Lobby").AddComponent<LobbyContoller>();
        lobby.settingViewPrefab = SettingView();
        lobby.HandlerSetting();
        EngineLoop.Frames(2);
        SettingViewController settings = UnityEngine.Object.FindObjectOfType<SettingViewController>();
        // The version label and both toggles are filled when the dialog opens; opening it raises
        // no toast, so the toasts below come only from the switches.
        Assert.Equal("v 1.0.0", settings.versionLabel.text);
        Assert.True(settings.musicToggle.isOn && settings.audioToggle.isOn);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ToastView>());
        Assert.True(Music().isPlaying);

        // Setting isOn runs the toggle's handler at once, so the saved switch (2 for off, 1 for
        // on), the music state and the toast can be checked right away.
        settings.musicToggle.isOn = false;
        Assert.Equal(2, PlayerPrefs.GetInt(AudioManager.music_switch));
        Assert.False(Music().isPlaying);
        Assert.True(Toasted(Text(67)));
        // The off sprite replaces the toggle's image when music is turned off.
        Assert.Equal("musicOff", settings.musicToggle.transform.Find("Background/Image").GetComponent<Image>().sprite.name);
        settings.audioToggle.isOn = false;
        Assert.Equal(2, PlayerPrefs.GetInt(AudioManager.sounds_switch));
        Assert.True(Toasted(Text(72)));
        settings.musicToggle.isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt(AudioManager.music_switch));
        Assert.True(Music().isPlaying);

        // The language picker opens with the current language, Chinese, already on.
        settings.OnLanguageClick();
        EngineLoop.Frames(30);
        LanguageController picker = UnityEngine.Object.FindObjectOfType<LanguageController>();
        Assert.True(picker.chineseToggle.isOn);
        picker.englishToggle.isOn = true;
        EngineLoop.Frames(30);
        Assert.Equal(GameManager.Language.English, GameManager.Instance.SelectLanguage);
        // English is saved as 2 under SelectLanguage, and the picker closes itself after the
        // change.
        Assert.Equal(2, PlayerPrefs.GetInt("SelectLanguage"));
        Assert.True(picker == null);

        settings.Logout();
        RunUntil(() => SceneManager.GetActiveScene().name == "welcome");
        // The language is reset in memory so the welcome screen must read English back from the
        // saved value.
        GameManager.Instance.SelectLanguage = GameManager.Language.Chinese;
        WelcomeController welcome = Welcome();
        Assert.Equal(GameManager.Language.English, GameManager.Instance.SelectLanguage);
        // The second language sprite is the English one, by the order set in Welcome().
        Assert.True(welcome.m_sprites[1].gameObject.activeSelf);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginViewController>());
        Assert.True(welcome.m_audioSource.isPlaying);
        // On the welcome screen its own source plays while the AudioManager's music stays stopped.
        Assert.False(Music().isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    // The lobby shows the current character (BCM of three) with its skin; its buttons open the
    // settings dialog and the scenes newShop, handbook, chest and home.
    [Fact]
    public void LobbyShowsCharacterAndOpensScenes()
    {
        SignIn(character: 11, skin: 1102);
        GameObject panel = new GameObject("SpritePanel");
        LobbySpriteController sprites = new GameObject("Sprites").AddComponent<LobbySpriteController>();
        sprites.SpritePanel = panel.transform;
        // One inactive model per character, each with an animator and a skin component, so the
        // controller can clone only the selected one.
        sprites.spriteModsList = new[] { GameManager.Character.LDH, GameManager.Character.BCM, GameManager.Character.BOBO }
            .Select(c =>
            {
                GameObject model = Prefab(c.ToString());
                model.AddComponent<Animator>();
                model.AddComponent<BoxCharacterAnimator>();
                BoxCharacterSkin skin = model.AddComponent<BoxCharacterSkin>();
                skin.render = model.AddComponent<MeshRenderer>();
                // Texture names join the character's enum number and a suffix; a character
                // numbered 11 gets 1101 and 1102, so skin 1102 selects the second texture.
                skin.textures = new[] { "01", "02" }.Select(s => new Texture2D(2, 2) { name = (int)c + s }).ToArray<Texture>();
                return new LobbySpriteController.SpriteButton { character = c, prefab = model };
            }).ToArray();
        EngineLoop.Frames(10);
        Transform shown = panel.transform.GetChild(0);
        // Only the current character is cloned into the panel; its skin texture is applied to the
        // material and its animator gets the "in" trigger.
        Assert.Equal(1, panel.transform.childCount);
        Assert.Equal("BCM(Clone)", shown.name);
        Assert.Equal("1102", shown.GetComponent<BoxCharacterSkin>().currentTextureName);
        Assert.Equal("1102", shown.GetComponent<MeshRenderer>().material.mainTexture.name);
        Assert.Contains("in", shown.GetComponent<Animator>().TriggerLog);

        LobbyContoller lobby = new GameObject("Lobby").AddComponent<LobbyContoller>();
        lobby.settingViewPrefab = SettingView();
        lobby.HandlerSetting();
        EngineLoop.Frames(2);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SettingViewController>());
        // Each lobby button loads its scene; the default music keeps playing there, and the test
        // returns to the lobby before the next button.
        foreach (var (open, scene) in new (Action<LobbyContoller>, string)[]
        {
            (l => l.HandlerShop(), "newShop"), (l => l.HandlerHandbook(), "handbook"),
            (l => l.HandlerChest(), "chest"), (l => l.HandlerSectionView(), "home")
        })
        {
            open(lobby);
            RunUntil(() => SceneManager.GetActiveScene().name == scene);
            Assert.True(Music().isPlaying);
            telteNia.GameSceneManager.LoadScene("lobby");
            RunUntil(() => SceneManager.GetActiveScene().name == "lobby");
            // Loading a scene destroyed the previous lobby object, so a new controller is made for
            // the next button.
            lobby = new GameObject("Lobby").AddComponent<LobbyContoller>();
        }
        Assert.Empty(EngineLoop.Errors);
    }

    // ---------------------------------------------------------------- rules

    // AudioManager: unset switches count as off and play nothing; SetupAudio turns them on; the
    // play scene is silent and every other scene plays the default track; a switch turned off
    // keeps the lobby silent; on the welcome screen the switch drives the welcome's own music.
    [Fact]
    public void AudioSwitchesAndMusicPerScene()
    {
        // With no saved switches both count as off, so switching scenes plays nothing.
        Assert.False(AudioManager.Instance.IsMusicOn());
        Assert.False(AudioManager.Instance.IsSoundOn());
        AudioManager.Instance.SwithcBgm("lobby");
        Assert.False(Music().isPlaying);

        AudioManager.Instance.SetupAudio();
        Assert.True(AudioManager.Instance.IsMusicOn() && AudioManager.Instance.IsSoundOn());
        AudioManager.Instance.SwithcBgm("lobby");
        Assert.True(Music().isPlaying);
        Assert.Equal("bg1", Music().clip.name);
        // The telteNia scene is kept silent, while map, like the lobby, plays the default track
        // bg1.
        AudioManager.Instance.SwithcBgm("telteNia");
        Assert.False(Music().isPlaying);
        AudioManager.Instance.SwithcBgm("map");
        Assert.True(Music().isPlaying);

        SceneManager.LoadScene("lobby");
        // With music switched off, a later scene change stays silent.
        AudioManager.Instance.SettingCloseMusic();
        AudioManager.Instance.SettingCloseSound();
        Assert.False(Music().isPlaying);
        Assert.False(AudioManager.Instance.IsSoundOn());
        AudioManager.Instance.SwithcBgm("home");
        Assert.False(Music().isPlaying);

        SceneManager.LoadScene("welcome");
        // On the welcome screen the music switch starts and stops the welcome's own source instead
        // of the AudioManager's.
        WelcomeController welcome = Welcome();
        Assert.False(welcome.m_audioSource.isPlaying);
        AudioManager.Instance.SettingPlayMusic();
        Assert.True(welcome.m_audioSource.isPlaying);
        Assert.False(Music().isPlaying);
        AudioManager.Instance.SettingCloseMusic();
        Assert.False(welcome.m_audioSource.isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }
}
