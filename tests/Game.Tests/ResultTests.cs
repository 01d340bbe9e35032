/*
 * Exercises the result flow end to end through the engine loop. Tests load the result scene or
 * play a level through PlayScene, and BuildResult waits for the scene and builds a
 * ResultController by hand from code-made labels, images, stars and buttons. It then activates the
 * controller and reads what it wrote, including the Animator trigger log of the character it
 * spawns. Button clicks are checked by waiting for the next scene. Other tests cover the coins and
 * section state after a win, the retry dialog when no server answers, saving a Test-state win into
 * a level file, and task checks against recorded counts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ResultTests : GameTest
{
    /// <summary>The "result" scene: the ResultController with its labels, task rows, stars and buttons.</summary>
    sealed class ResultScene
    {
        /// <summary>
        /// Result is the controller; the other fields hold the same node references that
        /// BuildResult hands to it, so assertions read what the controller wrote without looking
        /// nodes up by name.
        /// </summary>
        public ResultController Result;
        public Text Level, Coin, Dialog;
        public Text[] Tasks, Tips;
        public Image[] Ticks;
        public GameObject[] Stars;
        public Sprite Tick;
        public GameObject Character, QrCode;
        public Button Next, Restart, Home, Share;
    }

    /// <summary>
    /// Passing false to SetParent keeps the new object's local transform as created instead of
    /// compensating for the parent, and returning the added component lets callers assign it
    /// straight to a controller field.
    /// </summary>
    static T Node<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Runs frames until the scene opened through GameSceneManager is active.</summary>
    static void WaitForScene(string name)
    {
        // Matching the scene name is not enough: the check also requires that no object named
        // "Fader" exists, so it passes only once the transition object is gone.
        RunUntil(() => SceneManager.GetActiveScene().name == name && GameObject.Find("Fader") == null);
    }

    /// <summary>Builds the result scene once GameSceneManager has opened it, and runs its Init to the buttons.</summary>
    static ResultScene BuildResult()
    {
        // Waiting first means the objects created below are placed in the result scene, which
        // Unity makes the active scene, and not in the scene being left.
        WaitForScene("result");
        NewCanvas();
        ResultScene s = new ResultScene();
        GameObject assets = new GameObject("Assets");
        // The holder stays inactive, so the character models and the success effect under it act
        // only as dormant templates.
        assets.SetActive(false);
        GameObject root = new GameObject("ResultController");
        // The root stays inactive until every field is wired, because Unity does not run Awake or
        // Start on a component of an inactive object until it is activated.
        root.SetActive(false);
        ResultController r = s.Result = root.AddComponent<ResultController>();
        List<GameObject> models = new List<GameObject>();
        // One model per GameManager.Character name, in declaration order, so characterPrefabs has
        // exactly one entry per enum name.
        foreach (string kind in System.Enum.GetNames(typeof(GameManager.Character)))
        {
            GameObject model = new GameObject(kind);
            model.transform.SetParent(assets.transform, false);
            model.AddComponent<Animator>();
            model.AddComponent<BoxCharacterAnimator>();
            BoxCharacterSkin skin = model.AddComponent<BoxCharacterSkin>();
            skin.render = Node<SkinnedMeshRenderer>("Body", model.transform);
            skin.textures = new Texture[] { new Texture2D(4, 4) { name = "1001" } };
            skin.currentTextureName = "";
            models.Add(model);
        }
        r.characterPrefabs = models.ToArray();
        r.successEffect = new GameObject("SuccessEffect");
        r.successEffect.transform.SetParent(assets.transform, false);
        r.characterCreatePoint = new GameObject("CharacterPoint");
        r.characterCreatePoint.transform.SetParent(root.transform, false);
        r.levelLabel = s.Level = Node<Text>("Level", root.transform);
        r.coinLabel = s.Coin = Node<Text>("Coin", root.transform);
        r.dialogText = s.Dialog = Node<Text>("Dialog", root.transform);
        r.qrCode = s.QrCode = new GameObject("QrCode");
        s.QrCode.transform.SetParent(root.transform, false);
        s.QrCode.SetActive(false);
        // The same sprite is kept in s.Tick so tests can compare each Image.overrideSprite by
        // reference.
        r.m_tickSprite = s.Tick = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // These arrays are shared by reference between ResultScene and the controller, so the
        // nodes created in the loop are visible through both.
        s.Tasks = r.m_taskTextArr = new Text[3];
        s.Ticks = r.m_tickImageArr = new Image[3];
        s.Stars = r.stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            s.Tasks[i] = Node<Text>("Task" + i, root.transform);
            // Every row starts hidden, unfilled and starless, so any task, tick or star seen
            // afterwards was turned on by the controller.
            s.Tasks[i].gameObject.SetActive(false);
            s.Ticks[i] = Node<Image>("Tick" + i, root.transform);
            s.Ticks[i].fillAmount = 0;
            s.Stars[i] = new GameObject("Star" + i);
            s.Stars[i].transform.SetParent(root.transform, false);
            s.Stars[i].SetActive(false);
        }
        // Index 0 is the task tip and index 1 the done tip; the done tip starts hidden and only
        // the controller shows it.
        s.Tips = r.m_tipsArr = new[] { Node<Text>("TasksTip", root.transform), Node<Text>("DoneTip", root.transform) };
        s.Tips[1].gameObject.SetActive(false);
        s.Next = Node<Button>("Next", root.transform);
        s.Restart = Node<Button>("Restart", root.transform);
        s.Home = Node<Button>("Home", root.transform);
        s.Share = Node<Button>("Share", root.transform);
        // The buttons are built in code, so their listeners are wired here; onClick.Invoke in the
        // tests then reaches these controller methods.
        s.Next.onClick.AddListener(r.Next);
        s.Restart.onClick.AddListener(r.Restart);
        s.Home.onClick.AddListener(r.GoHome);
        s.Share.onClick.AddListener(r.Share);
        r.m_buttons = new[] { s.Next.gameObject, s.Restart.gameObject, s.Home.gameObject, s.Share.gameObject };
        foreach (GameObject b in r.m_buttons)
        {
            b.SetActive(false);
        }
        root.SetActive(true);
        RunUntil(() => s.Share.gameObject.activeSelf);
        EngineLoop.Frames(30);
        // The spawned character is taken as the first child of characterCreatePoint, after 30 more
        // frames; GetChild(0) throws if nothing was spawned there.
        s.Character = s.Result.characterCreatePoint.transform.GetChild(0).gameObject;
        return s;
    }

    static string Text(int id)
    {
        // Stored texts hold a literal backslash-n, which is turned into a real newline so they
        // compare equal to the labels, e.g. "a\nb" written as four characters becomes two lines.
        return LanguageManager.Instance.Get(id).Replace("\\n", "\n");
    }


    /// <summary>Signs in and loads the English texts, as the welcome scene does before the lobby.</summary>
    static void SignIn()
    {
        SignInAsGuest();
        LoadTexts(GameManager.Language.English);
    }


    static List<string> Triggers(GameObject character)
    {
        // Returns the trigger names logged on the character's Animator, which the tests search for
        // "success" or "failure".
        return character.GetComponent<Animator>().TriggerLog;
    }

    [Fact]
    public void ResultShowsAssessmentForEachCaseAndItsButtonsLeave()
    {
        SignIn();
        LevelTasksModel[] tasks = TaskManager.Instance.GetLevelTasks("1-3");

        // Two of three tasks done: ticks and stars for those two, one task left, a sad character.
        tasks[0].complete = true;
        tasks[2].complete = true;
        // The model carries the level name, the task list and the coin count; 20 here is what
        // later shows as "+20".
        telteNia.GameSceneManager.LoadScene("result", new ResultRequireModel("1-3", tasks.ToList(), 20));
        ResultScene s = BuildResult();
        Assert.Equal("Level 1-3", s.Level.text);
        Assert.Equal(new[] { tasks[0].descEN, tasks[1].descEN, tasks[2].descEN }, s.Tasks.Select(t => t.text));
        Assert.Equal(new[] { true, false, true }, s.Stars.Select(t => t.activeSelf));
        Assert.Equal(new[] { s.Tick, null, s.Tick }, s.Ticks.Select(t => t.overrideSprite));
        // Of three tasks two are complete, so one is left and the %% placeholder in text 35
        // becomes "1".
        Assert.Equal(Text(35).Replace("%%", "1"), s.Dialog.text);
        Assert.Equal("+20", s.Coin.text);
        Assert.Contains("failure", Triggers(s.Character));

        // Share saves a screenshot, toasts and hides the QR code again.
        s.Share.onClick.Invoke();
        Assert.True(s.QrCode.activeSelf);
        // The QR code is visible while sharing and hidden afterwards; waiting for that makes the
        // screenshot path available to check.
        RunUntil(() => !s.QrCode.activeSelf);
        Assert.True(System.IO.File.Exists(ScreenshotManager.LastSavedPath));
        Assert.True(Toasted(Text(57)));

        // Restart plays the same level again.
        s.Restart.onClick.Invoke();
        WaitForScene("telteNia");

        // Every task was done before: nothing to tick, the "all done" line instead.
        foreach (LevelTasksModel t in tasks)
        {
            t.complete = true;
        }
        // An empty task list with 0 coins, while every task of 1-3 is marked done, selects the
        // done tip instead of task rows.
        telteNia.GameSceneManager.LoadScene("result", new ResultRequireModel("1-3", new List<LevelTasksModel>(), 0));
        s = BuildResult();
        Assert.False(s.Tips[0].gameObject.activeSelf);
        Assert.Equal(Text(32), s.Tips[1].text);
        Assert.Equal(Text(34), s.Dialog.text);
        Assert.Equal("+0", s.Coin.text);
        Assert.Contains("success", Triggers(s.Character));
        Assert.All(s.Tasks, t => Assert.False(t.gameObject.activeSelf));

        // Home leaves for "home".
        s.Home.onClick.Invoke();
        WaitForScene("home");

        // After the last level Next goes home with toast 63.
        telteNia.GameSceneManager.LoadScene("result", new ResultRequireModel("2-3", new List<LevelTasksModel>(), 0));
        s = BuildResult();
        s.Next.onClick.Invoke();
        Assert.True(Toasted(Text(63)));
        WaitForScene("home");
        // Checks that nothing was logged as an error across all the scene changes above.
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>Opens a level, taps the program into the main panel and presses Start.</summary>
    static PlayScene Play(string level, params string[] blocks)
    {
        PlayScene scene = PlayScene.Open(level);
        // The language is set after opening, and one frame runs before the blocks are tapped.
        GameManager.Instance.SelectLanguage = GameManager.Language.English;
        EngineLoop.Frame();
        scene.Tap(blocks);
        // The main panel must hold exactly the tapped blocks, comma-joined, e.g. "move,jump,move".
        Assert.Equal(string.Join(",", blocks), PlayScene.Names(scene.Main));
        EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
        return scene;
    }

    static DefalutAlertView Confirm(string content)
    {
        DefalutAlertView view = null;
        // The assignment inside the lambda keeps the matching view for the return; it must also
        // sit under a PopAnimation before it counts, and 3000 bounds the wait.
        RunUntil(() => (view = Object.FindObjectsOfType<DefalutAlertView>().FirstOrDefault(v => v.content == content)) != null
            && view.GetComponentInParent<PopAnimation>() != null, 3000);
        return view;
    }

    [Fact]
    public void WinUploadsTheLevelAndTheResultSceneShowsItThenNextOpensTheNextLevel()
    {
        Play("1-2", "move", "jump", "move");
        // Coins are read before the result scene is awaited, so the later +30 is measured from
        // this value.
        int coins = CoinManager.Instance.CoinValue;
        WaitForScene("result");

        // The server paid 10 coins for each of the three tasks; the level is done, the next one
        // and (with 3 stars) the next chapter are open, and the 3-star skin is unlocked.
        Assert.Equal(coins + 30, CoinManager.Instance.CoinValue);
        SectionManager sections = SectionManager.Instance;
        Assert.Equal(3, sections.MapIndex["1-2"].state);
        Assert.Equal(2, sections.MapIndex["1-3"].state);
        Assert.Equal(2, sections.MapIndex["2-1"].state);
        Assert.Equal(3, sections.ownStars);
        RunUntil(() => ShopManager.Instance.SkinIndex[1101].status == 4);
        Assert.Equal("false", PlayerPrefs.GetString("isPlayedGuild"));

        ResultScene s = BuildResult();
        LevelTasksModel[] tasks = TaskManager.Instance.GetLevelTasks("1-2");
        Assert.Equal(tasks.Select(t => t.descEN), s.Tasks.Select(t => t.text));
        Assert.All(s.Stars, star => Assert.True(star.activeSelf));
        Assert.All(s.Ticks, tick => Assert.Equal(s.Tick, tick.overrideSprite));
        Assert.Equal(Text(34), s.Dialog.text);
        Assert.Equal("+30", s.Coin.text);
        Assert.Contains("success", Triggers(s.Character));

        s.Next.onClick.Invoke();
        WaitForScene("telteNia");
        Assert.Equal("1-3", ((telteNiaRequireModel)telteNia.GameSceneManager.GetCurrentSceneObject()).level);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FailedUploadOffersRetryThenHome()
    {
        // One block too many: the level is won, but the "at most 3 blocks" task is missed.
        string url = EngineSettings.ServerUrl;
        PlayScene scene = Play("1-2", "move", "jump", "move", "move");
        RunUntil(() => scene.StartBtn.CheckState(RunStateType.success));
        Assert.Equal(new[] { true, true, false }, scene.TaskPanel.taskDeleteLines.Select(l => l.gameObject.activeSelf));
        int coins = CoinManager.Instance.CoinValue;

        // No server answers: the upload fails and offers a retry, which uploads again.
        EngineSettings.ServerUrl = url.Replace(":" + Server.Port, ":" + global::Server.GameServer.FreePort());
        DefalutAlertView first = Confirm(Text(164));
        first.TapConfirm();
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // waits until the first dialog is destroyed before the retry's dialog is looked up.
        RunUntil(() => first == null);
        Confirm(Text(164)).TapCancel();
        WaitForScene("home");
        // After cancelling, coins are unchanged and 1-3 keeps state 1, so the failed uploads
        // credited nothing.
        Assert.Equal(coins, CoinManager.Instance.CoinValue);
        Assert.Equal(1, SectionManager.Instance.MapIndex["1-3"].state);
    }

    [Fact]
    public void TestStateWinSavesTheProgramIntoTheLevelFile()
    {
        // A unique name keeps the level file apart from others; the finally block deletes it even
        // if an assertion fails.
        string name = "test-" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
        string file = System.IO.Path.Combine(Application.streamingAssetsPath, "Levels", name + ".json");
        GameModel model = GameModel.LoadFromJson(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "Levels", "1-1.json")));
        model.name = name;
        // Clearing blockyData on the 1-1 copy means any program found in the saved file came from
        // this run.
        model.blockyData = null;
        try
        {
            PlayScene scene = PlayScene.Open(new telteNiaRequireModel { levelConfig = model, editorMode = EditorRequireModel.EditorForWho.Official });
            Assert.Equal(GameConfig.GameState.Test, scene.Config.gameState);
            EngineLoop.Frame();
            // A first try that falls short, then Reset: the editor's Test state stays.
            scene.Tap("move");
            EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
            // 100 frames let the one-move run end before Reset, which must leave the Test state
            // unchanged.
            EngineLoop.Frames(100);
            scene.ResetBtn.ResetBtnClick();
            Assert.Equal(GameConfig.GameState.Test, scene.Config.gameState);
            EngineLoop.Frames(100);
            scene.Tap("move", "move", "move");
            EngineLoop.Run(() => scene.StartBtn.StartBtnClick());
            // Confirming this dialog leads to mapEditor, which is awaited before the file is read.
            Confirm("通关且保存提示成功, 点击确认返回编辑器界面, 取消返回主界面").TapConfirm();
            WaitForScene("mapEditor");
            GameModel saved = GameModel.LoadFromJson(System.IO.File.ReadAllText(file));
            // blockyData is a JSON list of BlockData whose first entry must be the main panel.
            List<BlockData> program = JsonMapper.ToObject<List<BlockData>>(saved.blockyData);
            Assert.Equal("main", program[0].parrentName);
            Assert.Equal(new[] { "move", "move", "move" }, program[0].BlocklyList.Select(b => b.blockName));
            // A win in the Test state leaves the state of 1-2 at 1.
            Assert.Equal(1, SectionManager.Instance.MapIndex["1-2"].state);
        }
        finally
        {
            System.IO.File.Delete(file);
        }
    }

    [Fact]
    public void TaskConditionsAgainstTheRecordedCounts()
    {
        // 1-1: at most 3 blocks in all (type 2), exactly 3 moves (type 1), no inactive goal touched (type 3).
        PlayScene scene = PlayScene.Open("1-1");
        GameRecordController record = scene.Workspace.GameRecordController;
        // Pushes the current record counts into the BlockDataController, then asks the task panel
        // which task ids pass, so it must be called after each change to the record.
        System.Func<List<int>> check = () =>
        {
            scene.Workspace.BlockDataController.RecordBlockData(record.GetBehaviorData(), record.GetActionsData(), record.GetBlocklysData());
            return scene.TaskPanel.CheckMissionComplete();
        };
        // Clear starts every count at zero before recording.
        record.Clear();
        record.RecordBlockly(GameRecordController.BlocklyType.move);
        record.RecordBlockly(GameRecordController.BlocklyType.loop);
        record.RecordBlockly(GameRecordController.BlocklyType.If);
        for (int i = 0; i < 3; i++)
        {
            record.ReocrdAction(GameRecordController.ActionType.move);
        }
        record.ReocrdAction(GameRecordController.ActionType.jump);
        record.RecordBehavior(GameRecordController.BehaviorType.red);
        // Three blocks (move, loop, If), three move actions and a red behaviour satisfy all three
        // tasks; the jump action does not count as a move.
        Assert.Equal(new[] { 1, 2, 3 }, check());

        // A fourth block, a fourth move and an inactive goal break each task.
        record.RecordBlockly(GameRecordController.BlocklyType.jump);
        record.ReocrdAction(GameRecordController.ActionType.move);
        record.RecordBehavior(GameRecordController.BehaviorType.unactiveEnd);
        // Four blocks exceed 3, four moves are not exactly 3, and unactiveEnd touches an inactive
        // goal, so no task passes; all three titles are still shown.
        Assert.Empty(check());
        Assert.Equal(3, scene.TaskPanel.GetShowTitiles().Count);

        // A task already done is neither checked nor shown again.
        scene.TaskPanel.UpdateMissionData(new List<int> { 1 });
        Assert.Empty(check());
        Assert.Equal(new[] { 2, 3 }, scene.TaskPanel.GetShowTitiles().Select(t => t.task));

        // 1-2: "at least 1 jump block" (>=).
        scene = PlayScene.Open("1-2");
        record = scene.Workspace.GameRecordController;
        record.Clear();
        // With an empty record, 1-2 passes tasks 2 and 3 but not task 1; one jump block meets its
        // >= 1 condition.
        Assert.Equal(new[] { 2, 3 }, check());
        record.RecordBlockly(GameRecordController.BlocklyType.jump);
        Assert.Equal(new[] { 1, 2, 3 }, check());
    }
}
