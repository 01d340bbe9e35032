/*
 * Builds the play scene's objects in code for the game's tests and drives them as a player would.
 * Open signs in, loads the scene through the game's scene manager and waits until it is active.
 * Build then creates every root inactive, fills the fields and activates the roots together, so
 * each script's Awake and OnEnable find a complete, linked setup. Prefabs are made under the
 * inactive Assets holder, so their scripts never run there and only clones placed in the live
 * scene come to life. Tap, Drag, Between, Blocks, Names and Inner act on and read the toolbox and
 * code panels.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The play scene "telteNia" as the engine would hold it, for the game's tests: signs in as a guest
/// (managers and texts loaded), hands the level to the scene through GameSceneManager as the game
/// does, creates the scene's objects with their inspector fields, and runs frames until
/// GameConfig.LoadComplete. The UI camera maps screen pixels 1:1 onto world x/y, and the
/// VerticalLayoutGroup of each panel stacks its blocks top-down, so a block's world position is
/// where a finger touches it.
/// </summary>
public sealed class PlayScene
{
    /// <summary>
    /// Handles to the built components, set by Build for the tests to call and read.
    /// </summary>
    public GameConfig Config;
    public GameController Game;
    public BuilderController Builder;
    public WorkspaceManager Workspace;
    public start_btn StartBtn;
    public ResetBtn ResetBtn;
    public ButtonPanel ButtonPanel;
    public BlockUsed BlockUsed;
    public GuideManager Guide;
    public telteNiaTaskPanel TaskPanel;
    public telteNiaCameraController CameraController;
    public GameObject Canvas;

    /// <summary>The toolbox (filled from the level's canUseBlocks).</summary>
    public ToolboxPanel Toolbox
    {
        // Looked up on every read because the toolbox is created at run time from its prefab,
        // whose content object is named "ToolboxPanel"; GameObject.Find returns only active
        // objects, so the inactive prefab itself is never found.
        get { return GameObject.Find("ToolboxPanel").GetComponent<ToolboxPanel>(); }
    }

    /// <summary>The main code panel, "main".</summary>
    public CodePanel Main
    {
        // The main panel is the first of the start button's target panels; reading it before the
        // level has created its panels throws.
        get { return StartBtn.targetPanels[0]; }
    }

    /// <summary>Opens a level by id ("1-2"), as ResultController.Next hands it on.</summary>
    public static PlayScene Open(string level, bool untilLoaded = true)
    {
        return Open(new telteNiaRequireModel { level = level }, untilLoaded);
    }

    /// <summary>
    /// Opens the scene with the given model (the editor's Test mode sets levelConfig); with
    /// untilLoaded false it returns once the scene's objects stand, without waiting for the level.
    /// </summary>
    public static PlayScene Open(telteNiaRequireModel model, bool untilLoaded = true)
    {
        // Sign-in comes first so the managers and texts exist before the scene loads.
        Access.SignIn();
        GameManager.Instance.StartCoroutine(LanguageManager.Instance.LoadData());
        telteNia.GameSceneManager.LoadScene("telteNia", model);
        // Build runs only once the new scene is active, because new GameObjects go into the active
        // scene.
        Access.Run(() => SceneManager.GetActiveScene().name == "telteNia");
        PlayScene scene = new PlayScene();
        scene.Build();
        if (untilLoaded)
        {
            // Waits up to 2000 frames for the level to finish loading, then runs one more frame.
            Access.Run(() => scene.Config.LoadComplete);
            EngineLoop.Frame();
        }
        return scene;
    }

    /// <summary>The toolbox button of a block kind ("move", "repeat", ...).</summary>
    public ToolboxItem ToolboxItem(string blockName)
    {
        // Toolbox buttons are looked up by "toolbox_" plus the block name; for a kind the level
        // does not offer, Find gives null and GetComponent then throws.
        return GameObject.Find("toolbox_" + blockName).GetComponent<ToolboxItem>();
    }

    /// <summary>Taps toolbox buttons, as the player adds blocks to the selected panel.</summary>
    public void Tap(params string[] blockNames)
    {
        foreach (string name in blockNames)
        {
            // One frame per tap, so each block is placed before the next tap.
            ToolboxItem(name).blockButton.onClick.Invoke();
            EngineLoop.Frame();
        }
    }

    /// <summary>
    /// Drags a block (a toolbox button or a block in a panel) with one finger to the screen point
    /// `to` and lifts it there, doing what the event system does: begin-drag on the block, pointer
    /// exit when a toolbox finger leaves its button, drag enter/leave on the panels under the
    /// finger (`over` and the panels around it; null = outside every panel), drag and end-drag.
    /// </summary>
    public void Drag(ToolboxItem block, Vector2 to, CodePanel over)
    {
        PointerEventData e = new PointerEventData(EventSystem.current);
        // By the camera set up in Build, the block's world position is its screen point.
        Vector2 from = block.transform.position;
        // Each phase is mirrored in the touch input, so code that reads Input sees the same finger
        // as the event calls.
        Input.SetTouches(new Touch(0, from, TouchPhase.Began));
        block.OnPointerDown(e);
        block.OnBeginDrag(e);
        block.OnPointerExit(e);
        EngineLoop.Frame();
        // Panels that still report the finger inside get a leave first; iterating a ToArray copy
        // keeps the loop intact if a leave call changes the list.
        foreach (CodePanel panel in StartBtn.targetPanels.ToArray())
        {
            if (panel.draggingInCurrentPanel)
            {
                panel.HandleDragLeave();
            }
        }
        // Enters go from the target panel outwards through parentCodePanel, so a nested panel and
        // every panel holding it see the finger; with over null the loop does nothing and the
        // finger is outside all panels.
        for (CodePanel panel = over; panel != null; panel = panel.parentCodePanel)
        {
            panel.HandleDragEnter();
        }
        // The moved touch carries the whole delta from start to target in one step.
        Input.SetTouches(new Touch(0, to, TouchPhase.Moved, to - from));
        block.OnDrag(e);
        EngineLoop.Frame();
        Input.SetTouches(new Touch(0, to, TouchPhase.Ended));
        block.OnEndDrag(e);
        // Clearing the touches lifts the finger; two frames then let the layout groups restack.
        Input.SetTouches();
        EngineLoop.Frames(2);
    }

    /// <summary>The screen point between two blocks of a panel (or just below one).</summary>
    public static Vector2 Between(ToolboxItem upper, ToolboxItem lower)
    {
        Vector3 a = upper.transform.position;
        // The point is the midpoint of the two blocks' y: an upper block at y 700 and a lower one
        // at 620 give 660. With no lower block the point lies one block height below the upper
        // one.
        return lower == null ? new Vector2(a.x, a.y - BlockItemData.height) : new Vector2(a.x, (a.y + lower.transform.position.y) / 2);
    }

    /// <summary>The block objects shown in a panel, top to bottom.</summary>
    public static List<ToolboxItem> Blocks(Component panel)
    {
        List<ToolboxItem> items = new List<ToolboxItem>();
        // Iterating a Transform yields only its direct children, so blocks inside inner panels are
        // not listed; a child without a ToolboxItem adds null.
        foreach (Transform child in panel.transform)
        {
            items.Add(child.GetComponent<ToolboxItem>());
        }
        return items;
    }

    /// <summary>The block names of a panel's program, in order.</summary>
    public static string Names(CodePanel panel)
    {
        // The names are joined with commas, for example "move,jump".
        return string.Join(",", panel.blockList.ConvertAll(b => b.blockName));
    }

    /// <summary>The nested panel of a repeat or if block.</summary>
    public static CodePanel Inner(ToolboxItem block)
    {
        // "Panel" is the child that Block adds to repeat and if prefabs; the code panel is
        // searched beneath it.
        return block.transform.Find("Panel").GetComponentInChildren<CodePanel>();
    }

    // ---- the scene's objects ----

    void Build()
    {
        // Every root is collected so it can be activated last.
        List<GameObject> roots = new List<GameObject>();
        Func<string, GameObject> root = (name) =>
        {
            GameObject go = new GameObject(name);
            // Created inactive so that no script's Awake or OnEnable runs before its fields are
            // set.
            go.SetActive(false);
            roots.Add(go);
            return go;
        };

        Canvas = root("Canvas");
        Canvas.AddComponent<Canvas>();
        root("EventSystem").AddComponent<EventSystem>();

        // 1 world unit = 1 screen pixel at depth 1: ScreenToWorldPoint((x, y, 1)) = (x, y, 0).
        Camera uiCamera = root("UICamera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        // With orthographicSize at half the screen height, one world unit spans one pixel. On a
        // 1920x1080 screen the size is 540, the camera centre is (960, 540) and world (0, 0) is
        // the bottom-left pixel.
        uiCamera.orthographicSize = Screen.height / 2f;
        uiCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -1);

        GameObject prefabs = new GameObject("Prefabs");
        // The prefab holder is never activated; Assets points to it for the static helpers below,
        // and each Build replaces it.
        prefabs.SetActive(false);
        Assets = prefabs.transform;

        // World: builder with the plain assets that the levels name.
        GameObject builderObj = root("BuilderController");
        LevelResourceManager resources = builderObj.AddComponent<LevelResourceManager>();
        resources.blocks = new[] { Texture("Forest_Grass_B"), Texture("Forest_Dirt_B"), Texture("Color_Red"), Texture("Color_Blue") };
        // Start and the two transfer cells are plain cubes; only End and Chip get a BoxChip
        // trigger.
        resources.events = new[] { Chip("Start", null), Chip("End", BoxChip.Type.End), Chip("Chip", BoxChip.Type.Chip),
                                   Chip("Transfer_1", null), Chip("Transfer_2", null) };
        resources.stuffs = new[] { Stuff("Forest_Crate_B"), Stuff("Forest_Tree_A"), Stuff("Forest_Water") };
        resources.effects = new[] { Node("Jump", Assets), Node("Landing", Assets) };
        // Empty picture arrays: the resource manager gets no preview images.
        resources.skyboxs = new[] { Sprite("Forest"), Sprite("Snow") };
        resources.blockPNG = new Sprite[0];
        resources.eventPNG = new Sprite[0];
        resources.stuffPNG = new Sprite[0];
        resources.blockPrefab = Cube("Block", null);
        resources.characterPrefab = Character();
        Builder = builderObj.AddComponent<BuilderController>();
        Builder.map = Node("MapGrid", root("Map").transform, typeof(MapGrid));
        // The skybox image sits on the plain Canvas, not on the blockly canvas.
        Builder.skybox = Node("Skybox", Canvas.transform, typeof(Image)).GetComponent<Image>();
        Builder.eventTransfers = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // All eight transfer positions start at (-1, -1, -1).
            Builder.eventTransfers[i] = new Vector3(-1, -1, -1);
        }

        GameObject cameraObj = root("CM vcam");
        cameraObj.AddComponent<CinemachineVirtualCamera>();
        cameraObj.AddComponent<CinemachineFramingTransposer>();
        // The camera controller shares its object with the virtual camera and its framing
        // transposer.
        CameraController = cameraObj.AddComponent<telteNiaCameraController>();

        GameObject configObj = root("GameConfig");
        Config = configObj.AddComponent<GameConfig>();
        Config.builderController = Builder;
        Config.cameraController = CameraController;
        // BlocklyConfig sits on the same object as GameConfig.
        Config.blocklyConfig = configObj.AddComponent<BlocklyConfig>();

        telteNiaAudioController audio = root("AudioController").AddComponent<telteNiaAudioController>();
        List<AudioClip> clips = new List<AudioClip>();
        // One short clip per named sound; Clip shows the sample figures.
        foreach (string clip in new[] { "move", "jump", "rotate", "error", "success", "chip", "block-click" })
        {
            clips.Add(AudioClip.Create(clip, 4410, 1, 44100, false));
        }
        audio.clips = clips.ToArray();

        GameObject gameObj = root("GameController");
        Game = gameObj.AddComponent<GameController>();
        Game.config = Config;
        Game.audioController = audio;
        // Both fields are private, so they are filled through Set.
        Set(Game, "m_AudioSource", gameObj.AddComponent<AudioSource>());
        Set(Game, "m_audioClips", new[] { Clip("bg0"), Clip("bg1"), Clip("bg2") });
        // The tip icon and the buy-tips object live under the prefab holder and are handed to the
        // game controller as templates.
        GameObject tipIcon = Node("TipActionIcon", prefabs.transform, typeof(Image), typeof(TipActionIcon));
        Node("Icon", tipIcon.transform, typeof(Image));
        tipIcon.GetComponent<TipActionIcon>().icons = new[] { Sprite("move"), Sprite("left"), Sprite("right"), Sprite("jump") };
        // The backgrounds reuse the icon sprites.
        tipIcon.GetComponent<TipActionIcon>().bgs = tipIcon.GetComponent<TipActionIcon>().icons;
        Game.tipActionIconGameObject = tipIcon;
        GameObject buyTips = Node("BuyTips", prefabs.transform, typeof(RectTransform), typeof(BuyTipsController));
        buyTips.GetComponent<BuyTipsController>().Count = Node("Count", buyTips.transform, typeof(Text)).GetComponent<Text>();
        Game.BuyTipsPrefab = buyTips;

        // A character model of the guide pictures (ButtonPanel.Start looks one up).
        Node("Model", Node("GuideModel", root("GuideModels").transform).transform, typeof(Animator), typeof(BoxCharacterAnimator));

        // Workspace: toolbox, code panels, buttons, task panel and guide on the blockly canvas.
        GameObject wsObj = root("WorkspaceManager");
        Workspace = wsObj.AddComponent<WorkspaceManager>();
        wsObj.AddComponent<BlockDataController>();
        wsObj.AddComponent<GameRecordController>();
        Workspace workspace = wsObj.AddComponent<Workspace>();
        // The blockly canvas renders through the UI camera and spans the whole screen centred on
        // it, so its children's world positions are screen pixels.
        GameObject rootCanvas = Node("BlocklyRootCanvas", wsObj.transform, typeof(Canvas));
        rootCanvas.GetComponent<Canvas>().worldCamera = uiCamera;
        Rect(rootCanvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        rootCanvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Transform ui = rootCanvas.transform;

        GameObject toolboxContainer = Node("ToolboxContainer", ui, typeof(ToolboxContainer));
        // The containers' rect fields are private and are filled through Set with their own
        // RectTransform.
        Set(toolboxContainer.GetComponent<ToolboxContainer>(), "rect", Rect(toolboxContainer));
        toolboxContainer.GetComponent<ToolboxContainer>().RecyclePanel = Node("RecyclePanel", toolboxContainer.transform, typeof(Image));
        toolboxContainer.GetComponent<ToolboxContainer>().RecyclePanel.SetActive(false);
        workspace.ToolboxPanelTarget = Node("ToolboxTarget", toolboxContainer.transform, typeof(RectTransform)).transform;
        GameObject mainContainer = Node("MainPanelContainer", ui, typeof(MainPanelContainer));
        Set(mainContainer.GetComponent<MainPanelContainer>(), "rect", Rect(mainContainer));
        workspace.CodePanelTarget = Node("CodeTarget", mainContainer.transform, typeof(RectTransform)).transform;

        workspace.ButtonObjPoolPrefab = Pool(prefabs.transform);
        // Both code panel prefabs hold a CodePanel on an object named "CodePanel"; the toolbox
        // prefab's content is named "ToolboxPanel", which the Toolbox property finds.
        workspace.toolboxPanelPrefab = Rect(Panel("ToolboxScroll", prefabs.transform, typeof(ToolboxPanel), "ToolboxPanel"));
        workspace.codePanelPrefab2 = Rect(Panel("CodeScroll", prefabs.transform, typeof(CodePanel), "CodePanel"));
        workspace.codePanelPrefab1 = Rect(Panel("FuncPanel", prefabs.transform, typeof(CodePanel), "CodePanel"));

        GameObject startObj = Node("StartBtn", ui, typeof(Image), typeof(Button), typeof(start_btn));
        StartBtn = startObj.GetComponent<start_btn>();
        Set(StartBtn, "m_startBtnIcon", startObj.GetComponent<Image>());
        // targetPanels starts empty; Main reads its first entry once the level has filled it.
        StartBtn.targetPanels = new List<CodePanel>();
        GameObject resetObj = Node("ResetBtn", ui, typeof(Image), typeof(Button), typeof(ResetBtn));
        ResetBtn = resetObj.GetComponent<ResetBtn>();
        ResetBtn.StartBtn = StartBtn;
        // The order matters: index 3 is the speed button wired below, and ButtonPanel takes the
        // images of the same five buttons in the same order.
        StartBtn.m_buttonArr = new[] { resetObj.GetComponent<Button>(), Button("HomeBtn", ui), Button("TipsBtn", ui),
                                       Button("SpeedBtn", ui), Button("WorkspaceBtn", ui) };

        GameObject usedObj = Node("BlockUsed", ui, typeof(BlockUsed));
        BlockUsed = usedObj.GetComponent<BlockUsed>();
        BlockUsed.startBtn = StartBtn;
        Set(BlockUsed, "blockUsedText", Node("Text", usedObj.transform, typeof(Text)).GetComponent<Text>());

        GameObject buttonPanelObj = Node("ButtonPanel", ui, typeof(ButtonPanel));
        ButtonPanel = buttonPanelObj.GetComponent<ButtonPanel>();
        ButtonPanel.m_ButtonArr = Array.ConvertAll(StartBtn.m_buttonArr, b => b.GetComponent<Image>());
        ButtonPanel.m_bg = new[] { Node("Bg", buttonPanelObj.transform, typeof(Image)) };
        ButtonPanel.ScrollSelect = Node("ScrollSelect", buttonPanelObj.transform, typeof(RectTransform));
        ButtonPanel.m_levelLabel = Node("LevelLabel", buttonPanelObj.transform, typeof(Text)).GetComponent<Text>();
        ButtonPanel.levelText = Node("LevelText", buttonPanelObj.transform, typeof(Text)).GetComponent<Text>();

        // The speed button's clicks: the speed, then its icon.
        SpeedBtn speed = StartBtn.m_buttonArr[3].gameObject.AddComponent<SpeedBtn>();
        Node("Image", speed.transform, typeof(Image));
        speed.speed1Icon = Sprite("speed1");
        speed.speed2Icon = Sprite("speed2");
        StartBtn.m_buttonArr[3].onClick.AddListener(ButtonPanel.OnSpeedClick);
        StartBtn.m_buttonArr[3].onClick.AddListener(speed.toggleSpeedBtnIcon);

        GameObject taskObj = Node("TaskPanel", ui, typeof(telteNiaTaskPanel));
        TaskPanel = taskObj.GetComponent<telteNiaTaskPanel>();
        // Three task rows, each with a text and a strike line at the same index.
        TaskPanel.taskTexts = new Text[3];
        TaskPanel.taskDeleteLines = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject row = Node("Task" + i, taskObj.transform);
            TaskPanel.taskTexts[i] = Node("Text", row.transform, typeof(Text)).GetComponent<Text>();
            TaskPanel.taskDeleteLines[i] = Node("Line", row.transform, typeof(Image)).GetComponent<Image>();
        }
        TaskPanel.arrowImage = Node("Arrow", taskObj.transform, typeof(Image)).GetComponent<Image>();
        TaskPanel.colors = new[] { Color.white, Color.green };
        TaskPanel.rectTransform = Rect(taskObj);
        TaskPanel.closeTaskPanelHeight = 80;
        // The three heights line up with the three task rows; closeTaskPanelHeight is 80.
        TaskPanel.taskHeightArr = new float[] { 160, 240, 320 };
        Workspace.TaskPanel = TaskPanel;

        Guide = GuidePanel(ui);
        Workspace.guideManager = Guide;

        // Roots are activated in creation order, and activating a root runs Awake across its whole
        // hierarchy at once, so earlier roots wake before later ones.
        foreach (GameObject go in roots)
        {
            go.SetActive(true);
        }
    }

    GuideManager GuidePanel(Transform ui)
    {
        // The guide panel is created inactive with the rest of the workspace root and wakes with
        // it.
        GameObject panel = Node("GuidePanel", ui, typeof(Image), typeof(GuideManager));
        GuideManager guide = panel.GetComponent<GuideManager>();
        GameObject bg = Node("BackgroundBtn", panel.transform, typeof(Image), typeof(Button));
        Set(guide, "m_backgroundBtn", bg.GetComponent<Button>());
        Set(guide, "m_backgroundImage", bg.GetComponent<Image>());
        Node("ButtonPanel", panel.transform, typeof(RectTransform));

        // Each guide part is an Image plus its item script, linked back to the guide through Item.
        guide.guideText = Item<GuideTextitem>("GuideText", panel.transform, guide);
        Node("Text", guide.guideText.transform, typeof(Text));

        guide.guidePic = Item<GuidePictureItem>("GuidePic", panel.transform, guide);
        GuidePictureItem pic = guide.guidePic;
        pic.Blockshow = Rect(Node("Blockshow", pic.transform, typeof(RectTransform)));
        pic.ImageDialogBlock = Node("ImageDialogBlock", Node("ImagePanel", pic.transform, typeof(Image)).transform, typeof(Image)).GetComponent<Image>();
        pic.ImageDialogText = Node("ImageDialogText", pic.transform, typeof(Text)).GetComponent<Text>();
        pic.ImageDialogBlockName = Node("ImageDialogBlockName", pic.transform, typeof(Text)).GetComponent<Text>();
        // The image panel's rect is the parent of ImageDialogBlock.
        pic.ImagePanelRect = Rect(pic.ImageDialogBlock.transform.parent.gameObject);
        pic.PicImage = new[] { Node("Pic", pic.transform, typeof(Image)).GetComponent<Image>() };
        pic.GuidePicTitle = Node("Title", Node("TitleBg", pic.transform, typeof(Image)).transform, typeof(Text)).GetComponent<Text>();
        pic.m_pageSprite = new[] { Sprite("page0"), Sprite("page1") };
        pic.m_pageImage = new[] { Node("Page", pic.transform, typeof(Image)).GetComponent<Image>() };
        pic.Dragbackground = Node("DragBackground", pic.transform, typeof(Image), typeof(CheckDragDirection)).GetComponent<CheckDragDirection>();
        pic.BtnPre = Node("BtnPre", pic.transform, typeof(Button));
        pic.TipsImage = Node("TipsImage", pic.transform, typeof(Image)).GetComponent<Image>();
        pic.TipsAnimation = Rect(Node("TipsAnimation", pic.transform, typeof(Image)));
        // One picture model: what the picture steps' "0-…" show under Blockshow.
        GuidePictureItem.GuidePicModel picModel = new GuidePictureItem.GuidePicModel();
        picModel.gameObject = Node("GuidePic_move", Assets);
        picModel.modelV3 = new[] { Vector3.zero, Vector3.one };
        pic.m_GuidePicArr = new[] { picModel };

        guide.guideHighlight = Item<GuideHighlightItem>("GuideHighlight", panel.transform, guide);
        guide.guideHighlight.GuideMask = new Material(Shader.Find("UI/GuideMask"));
        // The highlight's Image draws with the guide mask material it also holds.
        guide.guideHighlight.GetComponent<Image>().material = guide.guideHighlight.GuideMask;
        guide.guideHighlight.highlightIcon = Node("HighlightIcon", guide.guideHighlight.transform, typeof(Image));
        guide.guideHighlight.FingerImage = Node("FingerImage", guide.guideHighlight.transform, typeof(Image));

        guide.guideTouch = Item<GuideTouchItem>("GuideTouch", panel.transform, guide);
        guide.guideTouch.touchIcon = Node("TouchIcon", guide.guideTouch.transform, typeof(Image)).transform;

        guide.guideDrag = Item<GuideDragItem>("GuideDrag", panel.transform, guide);
        GuideDragItem drag = guide.guideDrag;
        drag.DeleteMask = Node("DeleteMask", drag.transform, typeof(Image)).transform;
        drag.DragMask = Node("DragMask", drag.transform, typeof(Image)).transform;
        drag.DragHand = Node("DragHand", drag.transform, typeof(Image)).transform;
        GameObject icons = Node("ButtonIcons", drag.transform, typeof(RectTransform));
        // Three button icons under one holder object.
        drag.ShowButtonIcon = new[] { Node("Icon0", icons.transform, typeof(Image)), Node("Icon1", icons.transform, typeof(Image)),
                                      Node("Icon2", icons.transform, typeof(Image)) };
        return guide;
    }

    static T Item<T>(string name, Transform parent, GuideManager guide) where T : GuideBaseItem
    {
        // Image first, then the item script, whose m_GuideManager is set before the panel is
        // activated.
        GameObject go = Node(name, parent, typeof(Image), typeof(T));
        T item = go.GetComponent<T>();
        item.m_GuideManager = guide;
        return item;
    }

    // ---- blocks, pool and panels ----

    static SimpleObjectPool Pool(Transform prefabs)
    {
        // The pool holds four prefab kinds: plain, repeat, if and dropdown blocks, each built by
        // Block.
        SimpleObjectPool pool = Node("ObjectPool", prefabs, typeof(SimpleObjectPool)).GetComponent<SimpleObjectPool>();
        pool.prefab = Block("ToolboxItem", typeof(ToolboxItem), prefabs);
        pool.repeatPrefab = Block("RepeatItem", typeof(RepeatItem), prefabs);
        pool.IfPrefab = Block("IfItem", typeof(IfItem), prefabs);
        pool.DropdownPrefab = Block("DropdownItem", typeof(DropdownItem), prefabs);

        RepeatItem repeat = pool.repeatPrefab.GetComponent<RepeatItem>();
        repeat.repeatTimeBtn = Node("RepeatTimeBtn", repeat.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        Node("Text", repeat.repeatTimeBtn.transform, typeof(Text));
        repeat.ShowButton = Node("ShowButton", repeat.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The repeat block's scroll selector template is built separately under the prefab holder.
        repeat.scrollSelectPrefab = ScrollSelectPrefab(prefabs);

        IfItem ifItem = pool.IfPrefab.GetComponent<IfItem>();
        ifItem.btnSelectBtn = Node("BtnSelectBtn", ifItem.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        ifItem.BtnSelectImage = Node("BtnSelectImage", ifItem.transform, typeof(Image)).GetComponent<Image>();
        ifItem.ShowButton = Node("ShowButton", ifItem.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The if block gets two icon sprites and its own selector template.
        ifItem.IconArr = new[] { Sprite("if_yes"), Sprite("if_no") };
        ifItem.btnSelectPrefab = BtnSelectPrefab(prefabs);

        DropdownItem dropdown = pool.DropdownPrefab.GetComponent<DropdownItem>();
        dropdown.dropDown = Node("Dropdown", dropdown.transform, typeof(Dropdown)).GetComponent<Dropdown>();
        return pool;
    }

    /// <summary>A block: Image + Button with "BlockName" and "BlockIcon"; containers get "Panel".</summary>
    static GameObject Block(string name, Type script, Transform prefabs)
    {
        GameObject block = Node(name, prefabs, typeof(Image), typeof(Button), script);
        // Every block is 120 wide and BlockItemData.height tall; Between steps by the same height.
        Rect(block).sizeDelta = new Vector2(120, BlockItemData.height);
        // The cast needs script to be a ToolboxItem type; any other type throws
        // InvalidCastException.
        ToolboxItem item = (ToolboxItem)block.GetComponent(script);
        item.blockButton = block.GetComponent<Button>();
        item.nameText = Node("BlockName", block.transform, typeof(Text)).GetComponent<Text>();
        item.blockIcon = Node("BlockIcon", block.transform, typeof(Image)).GetComponent<Image>();
        item.m_myRect = Rect(block);
        // Each prefab starts with a BlocklyItem holding an empty name, 0 and an empty string.
        item.item = new BlocklyItem("", 0, "");
        if (script == typeof(RepeatItem) || script == typeof(IfItem))
        {
            // Only repeat and if blocks get the "Panel" child that Inner looks under.
            Node("Panel", block.transform, typeof(RectTransform));
        }
        return block;
    }

    /// <summary>Root / Viewport / panel: the toolbox and code panel prefabs.</summary>
    static GameObject Panel(string name, Transform prefabs, Type panel, string panelName)
    {
        // Three levels: a ScrollRect root, a Viewport, and the content object that holds the panel
        // script and stacks blocks with its VerticalLayoutGroup.
        GameObject scroll = Node(name, prefabs, typeof(ScrollRect));
        GameObject viewport = Node("Viewport", scroll.transform, typeof(RectTransform));
        GameObject content = Node(panelName, viewport.transform, typeof(Image), typeof(VerticalLayoutGroup), panel);
        // The content is 300 by 800 and is the scroll rect's content.
        Rect(content).sizeDelta = new Vector2(300, 800);
        scroll.GetComponent<ScrollRect>().content = Rect(content);
        if (panel == typeof(CodePanel))
        {
            // Only code panels get a Button and the scroll rect and rect references; toolbox
            // panels get just their block list and panel rect.
            content.AddComponent<Button>();
            CodePanel code = content.GetComponent<CodePanel>();
            code.blockList = new List<BlocklyItem>();
            code.m_scrollRect = scroll.GetComponent<ScrollRect>();
            code.m_rect = Rect(content);
        }
        else
        {
            ToolboxPanel toolbox = content.GetComponent<ToolboxPanel>();
            toolbox.blockList = new List<BlocklyItem>();
            toolbox.panel = Rect(content);
        }
        return scroll;
    }

    static GameObject ScrollSelectPrefab(Transform prefabs)
    {
        GameObject go = Node("ScrollSelect", prefabs, typeof(RectTransform), typeof(ScrollSelect));
        ScrollSelect select = go.GetComponent<ScrollSelect>();
        // The selector starts with no options.
        select.selection = new ScrollSelectOptions(new List<string>());
        select.scrollContainer = Node("ScrollContainer", go.transform, typeof(ScrollRect), typeof(ScrollDragHandler)).transform;
        select.closePanel = Rect(Node("ClosePanel", go.transform, typeof(Image), typeof(Button)));
        GameObject content = Node("Content", select.scrollContainer, typeof(RectTransform));
        select.optionsContaienr = content.transform;
        select.scrollContainer.GetComponent<ScrollRect>().content = Rect(content);
        ScrollDragHandler handler = select.scrollContainer.GetComponent<ScrollDragHandler>();
        handler.content = Rect(content);
        handler.parentSelect = select;
        // The option template sits under the prefab holder, not inside the selector.
        GameObject option = Node("Option", prefabs, typeof(Image), typeof(Button), typeof(ScrollSelectOption));
        Set(option.GetComponent<ScrollSelectOption>(), "m_button", option.GetComponent<Button>());
        option.GetComponent<ScrollSelectOption>().Text = Node("Text", option.transform, typeof(Text)).GetComponent<Text>();
        select.optionPrefab = option.GetComponent<ScrollSelectOption>();
        return go;
    }

    static BtnSelect BtnSelectPrefab(Transform prefabs)
    {
        GameObject go = Node("BtnSelect", prefabs, typeof(RectTransform), typeof(BtnSelect));
        BtnSelect select = go.GetComponent<BtnSelect>();
        select.switchBtn = Node("SwitchBtn", go.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        select.selectionContainer = Node("Selection", go.transform, typeof(RectTransform)).transform;
        select.selectionBtn1 = Node("Yes", select.selectionContainer, typeof(Image), typeof(Button)).GetComponent<Button>();
        select.selectionBtn2 = Node("No", select.selectionContainer, typeof(Image), typeof(Button)).GetComponent<Button>();
        select.closePanel = Rect(Node("ClosePanel", go.transform, typeof(Image), typeof(Button)));
        return select;
    }

    // ---- world assets ----

    /// <summary>A cell model: a mesh child and a box collider.</summary>
    static GameObject Cube(string name, Type script)
    {
        // A cell is a collider plus MapCell, with a mesh child named "Model".
        GameObject cube = Node(name, Assets, typeof(BoxCollider), typeof(MapCell));
        Node("Model", cube.transform, typeof(MeshRenderer));
        if (script != null)
        {
            cube.AddComponent(script);
        }
        return cube;
    }

    /// <summary>An event cell; End and Chip are trigger cells picked by the character.</summary>
    static GameObject Chip(string name, BoxChip.Type? type)
    {
        GameObject cell = Cube(name, type == null ? null : typeof(BoxChip));
        if (type != null)
        {
            cell.GetComponent<BoxChip>().type = type.Value;
            // End and Chip cells become half-size triggers for the character to pass into.
            cell.GetComponent<BoxCollider>().isTrigger = true;
            cell.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        }
        return cell;
    }

    static GameObject Stuff(string name)
    {
        GameObject stuff = Node(name, Assets);
        Node("Model", stuff.transform, typeof(MeshRenderer));
        return stuff;
    }

    /// <summary>The character: a UFO that beams down one model per character kind.</summary>
    static GameObject Character()
    {
        GameObject character = Node("BoxCharacter", Assets, typeof(BoxCollider), typeof(Rigidbody), typeof(BoxCharacter), typeof(BoxCharacterEffect));
        // The character's collider is half size, like the trigger cells.
        character.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        BoxCharacter box = character.GetComponent<BoxCharacter>();
        box.UFO = Node("UFO", character.transform).transform;
        // The UFO starts offset by (-10, 2, 0) from the character.
        box.UFO.localPosition = new Vector3(-10, 2, 0);
        Node("飞碟 传送角色", box.UFO, typeof(ParticleSystem));
        List<GameObject> models = new List<GameObject>();
        GameObject holder = Node("CharacterModels", Assets);
        // One model per name of GameManager.Character, named after it, each with two textures and
        // no current texture name.
        foreach (string kind in Enum.GetNames(typeof(GameManager.Character)))
        {
            GameObject model = Node(kind, holder.transform, typeof(Animator), typeof(BoxCharacterAnimator), typeof(BoxCharacterSkin));
            BoxCharacterSkin skin = model.GetComponent<BoxCharacterSkin>();
            skin.render = Node("Body", model.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            skin.textures = new Texture[] { Texture("1101"), Texture("1102") };
            skin.currentTextureName = "";
            models.Add(model);
        }
        box.characterPrefabs = models.ToArray();
        return character;
    }

    // ---- plain objects ----

    /// <summary>The inactive holder of the prefabs built in code (never live, like assets).</summary>
    static Transform Assets;

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // With a null parent the object stays at the scene root.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static Button Button(string name, Transform parent)
    {
        return Node(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    static RectTransform Rect(GameObject go)
    {
        // UI components such as Image already turn the Transform into a RectTransform; otherwise
        // one is added, which replaces the plain Transform.
        return (go.transform as RectTransform) ?? go.AddComponent<RectTransform>();
    }

    static Texture2D Texture(string name)
    {
        // A named 4x4 texture.
        return new Texture2D(4, 4) { name = name };
    }

    static Sprite Sprite(string name)
    {
        // Pivot Vector2.zero puts the sprite's origin at its bottom-left corner.
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static AudioClip Clip(string name)
    {
        // 4410 samples at 44100 Hz on one channel make 0.1 seconds, not streamed.
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    /// <summary>Fills a private [SerializeField] inspector field.</summary>
    static void Set(object target, string field, object value)
    {
        // These flags find only non-public instance fields visible on the runtime type, so a
        // misspelled name or a private field declared on a base class gives null and SetValue then
        // throws NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>The base's shared steps (sign-in, frames), reached from here.</summary>
    abstract class Access : GameTest
    {
        /// <summary>
        /// Deriving from GameTest lets this nested class reach the base's static helpers from
        /// PlayScene, which does not derive from it.
        /// </summary>
        internal static void SignIn()
        {
            SignInAsGuest();
        }

        internal static void Run(Func<bool> cond, int maxFrames = 2000)
        {
            // Runs frames until cond holds, up to 2000 by default.
            RunUntil(cond, maxFrames);
        }
    }
}
