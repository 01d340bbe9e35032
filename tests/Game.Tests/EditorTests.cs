/*
 * Plays the map editor scene through simulated pointer drags and its buttons, then reads the
 * builder, history and palette state back. OpenEditor loads "mapEditor" with a request and then
 * builds, in code, every object the controllers need: a top-down camera, prefab templates under an
 * inactive holder, and the resource lists read from the config files. It also builds the builder,
 * the editor object with its four controllers, and the palette and mode UI. EditorScene bundles
 * these references and offers Pick, Mode, Drag and Cell as the tests' vocabulary. Drag turns grid
 * coordinates into screen points through the camera, so a press over cell y lands its placement at
 * y + 1. Each fact opens a fresh editor, and saving facts delete their level files in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using telteNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The map editor (scene "mapEditor"), played through the pointer and its buttons.</summary>
public class EditorTests : GameTest
{
    /// <summary>The objects of the "mapEditor" scene that the tests touch.</summary>
    class EditorScene
    {
        public EditorController editor;
        public EditorUIController ui;
        public EditroHistoryController history;
        public LevelController level;
        public BuilderController builder;
        public Camera camera;
        /// <summary>
        /// Mode toggles keyed by their object names BUILD, DESTORY and ROTATE, the keys Mode uses.
        /// </summary>
        public Dictionary<string, Toggle> modes = new Dictionary<string, Toggle>();

        public EditorUIItem Item(string name)
        {
            // Looks through all four palettes, including inactive items, and returns the first
            // item with the name. First throws when no item matches.
            return new[] { ui.blockPanelView, ui.stufffPanelView, ui.eventPanelView, ui.skyboxPanelView }
                .SelectMany(p => p.GetComponentsInChildren<EditorUIItem>(true)).First(i => i.name == name);
        }

        public void Pick(string name)
        {
            // Selects a palette item the way a click on it would, by switching its toggle on.
            Item(name).toggle.isOn = true;
        }

        public void Mode(string name)
        {
            // Calls the toggle's pointer handler with null event data, rather than setting isOn
            // directly.
            modes[name].OnPointerClick(null);
        }

        Vector3 Screen(Vector3 cell)
        {
            // The cell is in the map grid's local space. It is moved to world space through the
            // grid's transform and then projected to screen pixels.
            return camera.WorldToScreenPoint(builder.map.transform.TransformPoint(cell));
        }

        /// <summary>Presses over the top of the cell (x, z), moves to the other cells while held, releases.</summary>
        public void Drag(params Vector3[] cells)
        {
            // Button 0 goes down at the first cell. Two frames after each step let the editor read
            // every pointer state.
            Input.SetMouse(Screen(cells[0]), 0, true);
            EngineLoop.Frames(2);
            foreach (Vector3 cell in cells.Skip(1))
            {
                Input.SetMousePosition(Screen(cell));
                EngineLoop.Frames(2);
            }
            // The release is at the last cell, so a single-cell drag presses and releases on the
            // same spot.
            Input.SetMouse(Screen(cells[cells.Length - 1]), 0, false);
            EngineLoop.Frames(2);
        }

        public MapModel Cell(float x, float y, float z)
        {
            // Returns null where nothing stands, which the erase checks rely on.
            return builder.GetMapModel(new Vector3(x, y, z));
        }
    }

    /// <summary>
    /// Inactive holder for the code-built templates, replaced on each OpenEditor.
    /// </summary>
    static GameObject prefabs;

    /// <summary>A prefab built in code: active itself, under an inactive holder, so only its clones are live.</summary>
    static GameObject Prefab(string name, GameObject parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local values, so each template sits at its parent's origin.
        go.transform.SetParent((parent ?? prefabs).transform, false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    static T Named<T>(T obj, string name) where T : UnityEngine.Object
    {
        obj.name = name;
        return obj;
    }

    static Sprite Icon(string name)
    {
        return Named(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), name);
    }

    static T[] Configured<T>(string file, Func<string, T> make)
    {
        string json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Config", file));
        // Every config file is parsed as BuilderModel entries, and one object is made per filename
        // in file order.
        return JsonHelper.getJsonArray<BuilderModel>(json).Select(m => make(m.filename)).ToArray();
    }

    /// <summary>Opens "mapEditor" with the request and builds the scene's objects as the scene holds them.</summary>
    static EditorScene OpenEditor(EditorRequireModel request)
    {
        // The objects are created only after the scene is active, so the load does not destroy
        // them.
        GameSceneManager.LoadScene("mapEditor", request);
        RunUntil(() => SceneManager.GetActiveScene().name == "mapEditor");
        NewCanvas();
        prefabs = new GameObject("Prefabs");
        // The holder is inactive so that the templates' own components never run.
        prefabs.SetActive(false);
        EditorScene s = new EditorScene();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        s.camera = cam.AddComponent<Camera>();
        // The camera is orthographic, 30 units up and turned 90° about x to look straight down.
        // Screen positions therefore map to the map's x and z, and Drag hits cell tops.
        s.camera.orthographic = true;
        s.camera.orthographicSize = 8;
        cam.transform.position = new Vector3(0, 30, 0);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);

        // Blocks, stuff, events and the character, as the level resources hold them.
        GameObject block = Prefab("Block", null, typeof(BoxCollider), typeof(MapCell));
        Prefab("Model", block, typeof(MeshRenderer));
        GameObject end = Prefab("End", null, typeof(BoxCollider), typeof(BoxChip));
        // End reuses this prefab in the events list, so its chip type must be set here; Chip keeps
        // the default type.
        end.GetComponent<BoxChip>().type = BoxChip.Type.End;
        Prefab("Model", end, typeof(MeshRenderer));
        GameObject chip = Prefab("Chip", null, typeof(BoxCollider), typeof(BoxChip));
        GameObject model = Prefab("Model", null, typeof(MeshRenderer), typeof(Animator), typeof(BoxCharacterSkin), typeof(BoxCharacterAnimator));
        BoxCharacterSkin skin = model.GetComponent<BoxCharacterSkin>();
        skin.render = model.GetComponent<MeshRenderer>();
        skin.textures = new Texture[] { Named(new Texture2D(1, 1), "1101") };
        skin.textureNames.Add("1101");
        skin.currentTextureName = "";
        GameObject character = Prefab("BoxCharacter", null, typeof(BoxCollider), typeof(BoxCharacter), typeof(BoxCharacterEffect));
        GameObject ufo = Prefab("UFO", character);
        Prefab("飞碟 传送角色", ufo, typeof(ParticleSystem));
        character.GetComponent<BoxCharacter>().UFO = ufo.transform;
        // One model serves all three character slots.
        character.GetComponent<BoxCharacter>().characterPrefabs = new[] { model, model, model };

        GameObject builderObject = new GameObject("BuilderController");
        // Kept inactive while resources and references are assigned, so BuilderController starts
        // with all of them present once activated.
        builderObject.SetActive(false);
        LevelResourceManager resources = builderObject.AddComponent<LevelResourceManager>();
        // Blocks and their icons both come from cubes.json, one per entry.
        resources.blocks = Configured("cubes.json", n => (Texture2D)Named(new Texture2D(1, 1), n));
        resources.blockPNG = Configured("cubes.json", Icon);
        resources.stuffs = Configured("stuff.json", n => Prefab(n, null, typeof(MeshRenderer)));
        foreach (GameObject stuff in resources.stuffs)
        {
            Prefab("Model", stuff, typeof(MeshRenderer));
        }
        resources.stuffPNG = Configured("stuff.json", Icon);
        // End and Chip reuse the templates built above, and the two teleporter ends carry MapCell
        // like ordinary blocks.
        resources.events = new[] { Prefab("Start", null, typeof(BoxCollider)), end, chip,
            Prefab("Transfer_1", null, typeof(BoxCollider), typeof(MapCell)), Prefab("Transfer_2", null, typeof(BoxCollider), typeof(MapCell)) };
        resources.eventPNG = Configured("event.json", Icon);
        resources.skyboxs = Configured("skybox.json", Icon);
        resources.effects = new[] { Prefab("Landing") };
        resources.blockPrefab = block;
        resources.characterPrefab = character;
        s.builder = builderObject.AddComponent<BuilderController>();
        s.builder.skybox = new GameObject("Skybox").AddComponent<Image>();
        s.builder.gameModel = new GameModel();
        GameObject mapRoot = new GameObject("Map");
        s.builder.map = new GameObject("MapGrid");
        s.builder.map.transform.SetParent(mapRoot.transform, false);
        GameObject terrainCell = Prefab("Cell", null, typeof(BoxCollider));
        // MapEditor on the grid receives the template for terrain cells.
        s.builder.map.AddComponent<MapEditor>().cellPrefab = terrainCell;
        builderObject.SetActive(true);

        // The editor's object with its four controllers and the panels of its UI.
        GameObject editorObject = new GameObject("EditorController");
        // Inactive for the same reason as the builder: the controllers point at each other and
        // must find these fields set when they start.
        editorObject.SetActive(false);
        InputField filename = new GameObject("Filename").AddComponent<InputField>();
        s.level = editorObject.AddComponent<LevelController>();
        s.level.filename = filename;
        s.level.OfficialMode = new GameObject("OfficialMode");
        // The names are what canvas levels store in canUseBlocks. By index, 0 is move and 3 is
        // jump, which the Next test relies on.
        s.level.blockToggles = new[] { "move", "rotate L", "rotate R", "jump", "if", "repeat" }
            .Select(n => new GameObject(n).AddComponent<Toggle>()).ToArray();
        s.history = editorObject.AddComponent<EditroHistoryController>();
        s.history.builderController = s.builder;
        s.history.previousButton = new GameObject("Previous").AddComponent<Button>();
        s.history.nextButton = new GameObject("Next").AddComponent<Button>();
        s.editor = editorObject.AddComponent<EditorController>();
        s.editor.builderController = s.builder;
        s.editor.filenameField = filename;
        // Builder and editor refer to each other.
        s.builder.editorController = s.editor;
        s.ui = editorObject.AddComponent<EditorUIController>();
        Transform Panel(string name)
        {
            GameObject panel = new GameObject(name);
            panel.AddComponent<ToggleGroup>();
            return panel.transform;
        }
        s.ui.blockPanelView = Panel("BlockPanel");
        s.ui.stufffPanelView = Panel("StuffPanel");
        s.ui.eventPanelView = Panel("EventPanel");
        s.ui.skyboxPanelView = Panel("SkyboxPanel");
        // One item template is cloned per palette entry. The tests read back its title, icon and
        // count badge.
        GameObject item = Prefab("EditorUIItem", null, typeof(Toggle), typeof(EditorUIItem));
        EditorUIItem itemView = item.GetComponent<EditorUIItem>();
        itemView.toggle = item.GetComponent<Toggle>();
        itemView.titleLabel = Prefab("Title", item, typeof(Text)).GetComponent<Text>();
        itemView.iconImage = Prefab("Image", item, typeof(Image)).GetComponent<Image>();
        itemView.countLabel = Prefab("Count", Prefab("Badge", item), typeof(Text)).GetComponent<Text>();
        s.ui.editorUIPrefab = item;
        s.ui.editorUILinePrefab = Prefab("Line", null, typeof(Text));
        s.ui.editorUIGridPrefab = Prefab("Grid");
        // The three mode toggles share one group, so switching one on switches the others off.
        ToggleGroup modePanel = Panel("ModePanel").GetComponent<ToggleGroup>();
        foreach (string mode in new[] { "BUILD", "DESTORY", "ROTATE" })
        {
            Toggle toggle = new GameObject(mode).AddComponent<Toggle>();
            toggle.group = modePanel;
            s.modes[mode] = toggle;
        }
        s.editor.editorModeToggles = s.modes.Values.ToArray();
        editorObject.SetActive(true);
        // Two frames let the controllers start and fill the palettes before the tests read them.
        EngineLoop.Frames(2);
        return s;
    }

    static string LevelFile(string name)
    {
        // Path where a level saved by name is expected. Tests that save delete the file in
        // finally.
        return Path.Combine(Application.streamingAssetsPath, "Levels", name + ".json");
    }

    static EditorScene OpenUserEditor()
    {
        return OpenEditor(new EditorRequireModel { type = EditorRequireModel.EditorForWho.User });
    }

    // Build: the palette comes from the four config files with its counts; blocks are dragged
    // out as a rectangle, an event and the character go on top of blocks, the sky is swapped; each
    // change is one undo record. A second Start on the same cell is refused.
    [Fact]
    public void PaletteAndBuildingByPointer()
    {
        EditorScene s = OpenUserEditor();

        // Palette entries keep the order of their config file.
        Assert.Equal(new[] { "Block_Forest_Grass_B", "Block_Forest_Dirt_B", "Block_Color_Red", "Block_Color_Blue" },
            s.ui.blockPanelView.GetComponentsInChildren<EditorUIItem>(true).Select(i => i.name));
        Assert.Equal(new[] { "Event_Start", "Event_End", "Event_Chip", "Event_Transfer_1", "Event_Character_1" },
            s.ui.eventPanelView.GetComponentsInChildren<EditorUIItem>(true).Select(i => i.name));
        Assert.Equal("40", s.Item("Block_Forest_Grass_B").countLabel.text);
        // The badge shows the remaining count and caps at 99+. The crate starts at 120 and reads
        // 119 after one is placed.
        Assert.Equal("99+", s.Item("Block_Stuff_Forest_Crate_B").countLabel.text);
        Assert.False(s.history.previousButton.interactable);

        s.Pick("Block_Forest_Grass_B");
        // The drag from (1,-1,1) to (2,-1,3) fills x 1..2 by z 1..3 at layer 0, which is 2 × 3 = 6
        // blocks. That takes grass from 40 to 34.
        s.Drag(new Vector3(1, -1, 1), new Vector3(2, -1, 3));
        s.Pick("Block_Stuff_Forest_Crate_B");
        s.Drag(new Vector3(4, -1, 4));
        s.Pick("Event_Start");
        s.Drag(new Vector3(1, 0, 1));
        // A press on top of the Start just placed tries a second Start. It is refused with the
        // single toast checked below, and the Start count drops only once, 40 to 39.
        s.Drag(new Vector3(1, 1, 1));
        s.Pick("Event_Character_1");
        s.Drag(new Vector3(2, 0, 3));
        s.Pick("Skybox_Snow");
        EngineLoop.Frames(100);

        Assert.Single(UnityEngine.Object.FindObjectsOfType<ToastView>());
        // 6 grass + 1 crate + 1 Start = 8 cells. The character is kept in characters, not among
        // the cells.
        Assert.Equal(8, s.builder.GetAllCells().Count);
        Assert.Equal("Block_Forest_Grass_B", s.Cell(2, 0, 3).name);
        Assert.Equal(MapModel.Type.Stuff, s.Cell(4, 0, 4).type);
        Assert.Equal("Event_Start", s.Cell(1, 1, 1).name);
        Assert.Equal(new Vector3(2, 1, 3), s.builder.characters.Single().position);
        Assert.Equal("Skybox_Snow", s.builder.skyboxName);
        Assert.Equal(34, s.Item("Block_Forest_Grass_B").Count);
        Assert.Equal(119, s.Item("Block_Stuff_Forest_Crate_B").Count);
        Assert.Equal(39, s.Item("Event_Start").Count);
        Assert.True(s.history.previousButton.interactable);
        // Four undos empty both the map and the history, which shows the whole drag-out rectangle
        // is a single record.
        for (int undo = 0; undo < 4; undo++)
        {
            s.history.GoPrevious();
        }
        Assert.Empty(s.builder.GetAllCells());
        Assert.False(s.history.previousButton.interactable);
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>A row of grass blocks from (1,0,1) to (3,0,1), the Start on the first, the character on the last.</summary>
    static void BuildRow(EditorScene s)
    {
        s.Pick("Block_Forest_Grass_B");
        // Three blocks along x 1..3 at z 1 take grass from 40 to 37. The Start lands at (1,1,1)
        // and the character at (3,1,1).
        s.Drag(new Vector3(1, -1, 1), new Vector3(3, -1, 1));
        s.Pick("Event_Start");
        s.Drag(new Vector3(1, 0, 1));
        s.Pick("Event_Character_1");
        s.Drag(new Vector3(3, 0, 1));
        EngineLoop.Frames(100);
    }

    // Rules: an occupied cell and a character off a block are refused; the one character moves
    // when placed again.
    [Fact]
    public void PlacementRefusals()
    {
        EditorScene s = OpenUserEditor();
        s.Pick("Block_Stuff_Forest_Crate_B");
        s.Drag(new Vector3(5, -1, 5));
        BuildRow(s);

        // (2,0,1) already holds grass, so BuildBlock returns false.
        Assert.False(s.builder.BuildBlock(new Vector3(2, 0, 1), "Block_Forest_Dirt_B"));
        // The character stands at (3,1,1), so the chip is refused there.
        Assert.False(s.builder.BuildBlock(new Vector3(3, 1, 1), "Event_Chip"));
        // Character is still picked from BuildRow. These three presses try the Start, the top of
        // the crate and bare ground, and each gives the toast counted below.
        s.Drag(new Vector3(1, 1, 1));
        s.Drag(new Vector3(5, 0, 5));
        s.Drag(new Vector3(6, -1, 6));
        EngineLoop.Frames(5);

        Assert.Equal(new Vector3(3, 1, 1), s.builder.characters.Single().position);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<ToastView>().Count(t => t.content == "角色不能放在这里"));
        // On a free block the single character moves instead of a second one being made.
        s.Drag(new Vector3(2, 0, 1));
        EngineLoop.Frames(100);
        Assert.Equal(new Vector3(2, 1, 1), s.builder.characters.Single().position);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BoxCharacter>());
        Assert.Empty(EngineLoop.Errors);
    }

    // Rules: erasing a block takes what stands on it (dragged along the first block's layer),
    // counts come back; rotating turns a block and the character; undo and redo of each.
    [Fact]
    public void EraseAndRotateWithUndoRedo()
    {
        EditorScene s = OpenUserEditor();
        BuildRow(s);
        Assert.Equal(37, s.Item("Block_Forest_Grass_B").Count);

        s.Mode("DESTORY");
        // The press starts on the middle block and moves along layer 1 over the Start and the
        // character.
        s.Drag(new Vector3(2, 0, 1), new Vector3(1, 1, 1), new Vector3(3, 1, 1));
        EngineLoop.Frames(2);

        Assert.Empty(s.builder.GetAllCells());
        Assert.Empty(s.builder.characters);
        // The three erased blocks come back, 37 to 40.
        Assert.Equal(40, s.Item("Block_Forest_Grass_B").Count);
        s.history.GoPrevious();
        EngineLoop.Frames(100);
        // Undo restores the three blocks plus the Start, and the character as well.
        Assert.Equal(4, s.builder.GetAllCells().Count);
        Assert.Equal("Event_Start", s.Cell(1, 1, 1).name);
        Assert.Equal(new Vector3(3, 1, 1), s.builder.characters.Single().position);
        Assert.True(s.history.nextButton.interactable);
        s.history.GoNext();
        EngineLoop.Frames(2);
        Assert.Empty(s.builder.GetAllCells());
        Assert.False(s.history.nextButton.interactable);
        // Undone again so that the rotate steps work on the full row.
        s.history.GoPrevious();
        EngineLoop.Frames(100);

        s.Mode("ROTATE");
        s.Drag(new Vector3(2, 0, 1));
        EngineLoop.Frames(10);
        s.Drag(new Vector3(3, 1, 1));
        EngineLoop.Frames(10);
        // One rotation turns by 90°, and the character then faces Vector3.right.
        Assert.Equal(90, s.Cell(2, 0, 1).rotateY);
        Assert.Equal(90, s.builder.characters.Single().rotateY);
        Assert.Equal(Vector3.right, s.builder.characters.Single().characterCell.faceVector);
        // Two undos, one for each rotation.
        s.history.GoPrevious();
        s.history.GoPrevious();
        EngineLoop.Frames(100);
        Assert.Equal(0, s.Cell(2, 0, 1).rotateY);
        Assert.Equal(0, s.builder.characters.Single().rotateY);
        s.history.GoNext();
        EngineLoop.Frames(100);
        Assert.Equal(90, s.Cell(2, 0, 1).rotateY);
        // The block's GameObject angle follows the model, within 1 degree.
        Assert.Equal(90, s.builder.GetMapModel(new Vector3(2, 0, 1)).cell.transform.localEulerAngles.y, 1);
        Assert.Empty(EngineLoop.Errors);
    }

    // Rules: teleporters take the next free number and pair odd with even; erasing one end takes
    // its partner and frees both numbers; a lone one links to nothing.
    [Fact]
    public void TransferPairingAndNumbering()
    {
        EditorScene s = OpenUserEditor();
        s.Pick("Block_Forest_Grass_B");
        s.Drag(new Vector3(1, -1, 1), new Vector3(3, -1, 2));
        s.Pick("Event_Transfer_1");
        Assert.Equal("Event_Transfer_1", s.builder.currentBuildName);

        s.Drag(new Vector3(1, 0, 1));
        // Each placement moves currentBuildName to the next free number: 1, then 2, then 3.
        Assert.Equal("Event_Transfer_2", s.builder.currentBuildName);
        s.Drag(new Vector3(3, 0, 2));
        Assert.Equal("Event_Transfer_3", s.builder.currentBuildName);
        Assert.Equal("Event_Transfer_2", s.Item("Event_Transfer_1").iconImage.sprite.name);
        s.Drag(new Vector3(2, 0, 1));

        // Ends 1 and 2 pair up, each relation holding the partner's position. End 3 has no
        // partner, so its relation is (-1,-1,-1).
        Assert.Equal(new Vector3(3, 1, 2), s.Cell(1, 1, 1).relation);
        Assert.Equal(new Vector3(1, 1, 1), s.Cell(3, 1, 2).relation);
        Assert.Equal("Event_Transfer_3", s.Cell(2, 1, 1).name);
        Assert.Equal(new Vector3(-1, -1, -1), s.Cell(2, 1, 1).relation);
        s.Mode("DESTORY");
        // Erasing end 2 also removes end 1, and numbering returns to 1.
        s.Drag(new Vector3(3, 1, 2));
        EngineLoop.Frames(2);
        Assert.Null(s.Cell(1, 1, 1));
        Assert.Null(s.Cell(3, 1, 2));
        Assert.Equal("Event_Transfer_1", s.builder.currentBuildName);
        Assert.Equal("Event_Transfer_1", s.Item("Event_Transfer_1").iconImage.sprite.name);
        Assert.Empty(EngineLoop.Errors);
    }

    // Save and load (User): Save writes Levels/<name>.json into the data folder; Reload by
    // name rebuilds it with its name, usable blocks and a fresh history. An empty name and an
    // unknown level show their alerts.
    [Fact]
    public void SaveAndLoadUserLevelRoundTrip()
    {
        EditorScene s = OpenUserEditor();
        // A GUID name keeps runs from clashing, and finally deletes the file even when an
        // assertion fails.
        string name = "editor-test-" + Guid.NewGuid().ToString("N"), file = LevelFile(name);
        try
        {
            BuildRow(s);
            s.Pick("Block_Color_Red");
            s.Drag(new Vector3(2, -1, 3));
            s.Mode("ROTATE");
            s.Drag(new Vector3(2, 0, 3));
            EngineLoop.Frames(10);
            // Rotates the red block, then the character standing at (3,1,1).
            s.Drag(new Vector3(3, 0, 1));
            EngineLoop.Frames(10);
            s.level.blockToggles.First(t => t.name == "jump").isOn = true;
            s.level.blockToggles.First(t => t.name == "if").isOn = true;
            s.level.filename.text = "";
            // Reload with an empty name only shows the alert checked next.
            s.editor.Reload();
            Assert.Equal("输入关卡配置文件名", UnityEngine.Object.FindObjectOfType<AlertView>().msg);

            s.level.filename.text = name;
            s.editor.Save();
            GameModel saved = GameModel.LoadFromJson(File.ReadAllText(file));
            Assert.Equal(name, saved.name);
            Assert.Equal(new List<string> { "jump", "if" }, saved.canUseBlocks);
            Assert.Equal(new List<string> { "Red" }, saved.blockCheck);
            // Three grass blocks, the Red block and the Start make 5. The character is stored
            // separately.
            Assert.Equal(5, saved.blocks.Count);
            Assert.Equal(new Vector3(3, 1, 1), saved.characters.Single().position);

            // Changes made after the save, jump switched off and the row erased, must all be
            // replaced by the reload.
            s.level.blockToggles.First(t => t.name == "jump").isOn = false;
            s.Mode("DESTORY");
            s.Drag(new Vector3(1, 0, 1), new Vector3(3, 1, 1));
            s.editor.Reload();
            // The reload is finished once the history is cleared and the one character is back.
            RunUntil(() => !s.history.previousButton.interactable && s.builder.characters.Count == 1);
            EngineLoop.Frames(100);

            GameModel loaded = s.editor.SetupGameMode();
            // Both lists are sorted by positionString, so the JSON comparison ignores order.
            Assert.Equal(JsonUtility.ToJson(saved.blocks.OrderBy(m => m.positionString).ToList()),
                JsonUtility.ToJson(loaded.blocks.OrderBy(m => m.positionString).ToList()));
            Assert.Equal(90, s.builder.characters.Single().rotateY);
            Assert.Equal(90, s.Cell(2, 0, 3).rotateY);
            Assert.Equal(MapModel.Type.Red, s.Cell(2, 0, 3).type);
            Assert.True(s.level.blockToggles.First(t => t.name == "jump").isOn);
            Assert.Equal(name, s.level.GetLevelName());

            s.level.filename.text = "no-such-level";
            s.editor.Reload();
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<AlertView>().Any(a => a.msg == "关卡不存在"));
            // The failed reload leaves the map loaded before in place, still 5 cells.
            Assert.Equal(5, s.builder.GetAllCells().Count);
            Assert.Empty(EngineLoop.Errors);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // Save and load (Official): Save uploads the level through UploadManager to the server
    // stand-in's storage; Reload by the address the upload reports rebuilds it.
    [Fact]
    public void OfficialLevelUploadedAndLoadedByUrl()
    {
        EditorScene s = OpenEditor(new EditorRequireModel { type = EditorRequireModel.EditorForWho.Official });
        Assert.True(s.level.OfficialMode.activeSelf);
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Output is captured because the upload's address is read from the logged lines, and Quiet
        // is switched off so the logs are written.
        Console.SetOut(log);
        EngineSettings.Quiet = false;
        try
        {
            BuildRow(s);
            s.level.filename.text = "3-1";
            s.editor.Save();
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<ToastView>().Any(t => t.content == "云端保存成功!"));
            // The last captured line that starts with "[Log] http" is taken as the address, with
            // its prefix cut off.
            string url = log.ToString().Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("[Log] http")).Substring("[Log] ".Length);
            Assert.Contains("/teltenia/consumer-config-101", url);

            s.Mode("DESTORY");
            s.Drag(new Vector3(1, 0, 1), new Vector3(3, 1, 1));
            s.level.filename.text = url;
            s.editor.Reload();
            RunUntil(() => s.builder.characters.Count == 1 && s.level.GetLevelName() == "3-1");
            Assert.Equal(4, s.builder.GetAllCells().Count);
            Assert.Equal("Event_Start", s.Cell(1, 1, 1).name);

            // With no server to take it, the upload fails and says so.
            LoadTexts(GameManager.Language.Chinese);
            // Points ServerUrl at a free port where nothing listens, so the next save cannot
            // upload.
            EngineSettings.ServerUrl = EngineSettings.ServerUrl.Replace(":" + Server.Port, ":" + global::Server.GameServer.FreePort());
            s.editor.Save();
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<ToastView>().Any(t => t.content == "云端保存失败!"));
        }
        finally
        {
            Console.SetOut(console);
            EngineSettings.Quiet = true;
        }
    }

    // A level loaded by name can be erased before any palette item was picked.
    [Fact]
    public void EraseOnALoadedLevelBeforeAnyPick()
    {
        EditorScene s = OpenUserEditor();
        s.level.filename.text = "1-3";
        // The level is loaded by name before any palette item is picked, and the erase is made in
        // that state.
        s.editor.Reload();
        RunUntil(() => s.builder.characters.Count == 1);
        Assert.NotNull(s.Cell(1, 0, 2));
        s.Mode("DESTORY");
        s.Drag(new Vector3(1, 0, 2));
        Assert.Null(s.Cell(1, 0, 2));
        Assert.Empty(EngineLoop.Errors);
    }

    // Test-play: Next refuses while no character stands on the map; with one it hands the
    // level to "telteNia" in the Test state (the play side is in ResultTests).
    [Fact]
    public void NextOpensPlaySceneWithTheLevel()
    {
        EditorScene s = OpenUserEditor();
        string name = "editor-test-" + Guid.NewGuid().ToString("N"), file = LevelFile(name);
        try
        {
            s.level.filename.text = name;
            s.level.blockToggles[0].isOn = true;
            // Switches on move and jump, which canUseBlocks must list below.
            s.level.blockToggles[3].isOn = true;
            s.Pick("Block_Forest_Grass_B");
            s.Drag(new Vector3(1, -1, 1), new Vector3(2, -1, 1));
            // With no Start and no character yet, Next only shows the alert, and the scene stays
            // mapEditor.
            s.editor.Next();
            EngineLoop.Frames(5);
            Assert.Equal("请将角色放置在起点方块上", UnityEngine.Object.FindObjectOfType<AlertView>().msg);
            Assert.Equal("mapEditor", SceneManager.GetActiveScene().name);

            s.Pick("Event_Start");
            s.Drag(new Vector3(1, 0, 1));
            s.Pick("Event_Character_1");
            s.Drag(new Vector3(2, 0, 1));
            EngineLoop.Frames(100);
            s.editor.Next();
            RunUntil(() => SceneManager.GetActiveScene().name == "telteNia");

            telteNiaRequireModel request = (telteNiaRequireModel)GameSceneManager.GetCurrentSceneObject();
            Assert.Equal(EditorRequireModel.EditorForWho.User, request.editorMode);
            Assert.Equal(name, request.levelConfig.name);
            // Two grass blocks and the Start make 3.
            Assert.Equal(3, request.levelConfig.blocks.Count);
            Assert.Equal("(2.0, 1.0, 1.0)", request.levelConfig.characters.Single().positionString);
            Assert.Equal(new List<string> { "Red", "Blue" }, request.levelConfig.blockCheck);
            Assert.Equal(new List<string> { "move", "jump" }, request.levelConfig.canUseBlocks);
            // Next also writes the level file under the entered name.
            Assert.True(File.Exists(file));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
