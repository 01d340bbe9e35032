/*
 * Turns pointer input in the map editor into edits of the voxel grid held by BuilderController.
 * Update raycasts from the pointer each frame, remembers the cell and face where a press began,
 * and hands the hovered object to DragBuildMode. DragBuildMode then works by mode and editor type:
 * it drags out a rectangle of preview blocks, places an event or character, erases, or rotates.
 * Palette toggles reach OnToggleClick, which picks the mode and what to build. Placing and
 * removing pieces moves the counts on EditorUIItem entries, and each finished edit calls
 * EditroHistoryController.Record, which snapshots the level through SetupGameMode, the snapshot
 * also used by Save and Next.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using telteNia;

/// <summary>
/// 地图编辑控制器
/// </summary>
public class EditorController : MonoBehaviour
{

    public BuilderController builderController;

    private LevelController levelController;

    public EditorUIController editorUIController;

    private EditroHistoryController editroHistoryController;

    public enum EditorMode
    {
        /// <summary>
        /// 搭建
        /// </summary>
        Build,
        /// <summary>
        /// 拆除
        /// </summary>
        Destory,
        /// <summary>
        /// 变换方向
        /// </summary>
        Rotate
    }

    public InputField filenameField;

    public EditorMode currentMode = EditorMode.Build;

    public Toggle[] editorModeToggles;

    /// <summary>
    /// Start and every handler use these sibling components, so LevelController, EditorUIController
    /// and EditroHistoryController must sit on this same GameObject.
    /// </summary>
    void Awake()
    {
        levelController = GetComponent<LevelController>();
        editorUIController = GetComponent<EditorUIController>();
        editroHistoryController = GetComponent<EditroHistoryController>();
    }


    /// <summary>
    /// 编辑器onclick事件记录
    /// 起始点击时间
    /// </summary>
    private float touchTime = 0f;
    /// <summary>
    /// 编辑器onclick事件记录
    /// 是否为开始触屏
    /// </summary>
    private bool newTouch = false;

    /// <summary>
    /// Scene argument handed over by GameSceneManager. Start replaces a missing one with a default,
    /// so later reads of its type never meet null.
    /// </summary>
    EditorRequireModel editorRequireModel = null;

    /// <summary>
    /// Acts only when a toggle turns on, and dispatches on the toggle's name. Names starting with
    /// "Skybox_" only change the sky and leave the mode as it was. DESTORY, ROTATE and BUILD (any
    /// case) pick a mode. Any other name becomes the build name and is sorted by its first
    /// underscore segment: "Block_Stuff_x" gives tag BLOCK and EditorType.Block, while an event
    /// name whose second segment is CHARACTER gives EditorType.Character. The pending preview
    /// positions are dropped first.
    /// </summary>
    public void OnToggleClick(Toggle toggle, EditorUIItem editorUIItem)
    {
        willBuildBlocks = new List<Vector3>();
        if (toggle.isOn)
        {
            if (toggle.name.StartsWith("Skybox_"))
            {
                builderController.SetSkyBox(toggle.name);
                return;
            }
            currentMode = EditorMode.Build;

            string[] tagInfo = toggle.name.Split(new char[] { '_' });
            string tagString = tagInfo[0].ToUpper();

            if (toggle.name.ToUpper() == "DESTORY")
            {
                this.currentMode = EditorMode.Destory;
            }
            else if (toggle.name.ToUpper() == "ROTATE")
            {
                this.currentMode = EditorMode.Rotate;
            }
            else if (toggle.name.ToUpper() == "BUILD")
            {
                this.currentMode = EditorMode.Build;
            }
            else
            {
                // Only item toggles replace the selected item. Mode toggles, wired in Start with a
                // null item, keep the previous one so counts still have a target.
                this.editorUIItem = editorUIItem;
                this.builderController.currentBuildName = toggle.name;
                if (tagString == "BLOCK" || tagString == "STUFF")
                {
                    this.builderController.currentEditorType = BuilderController.EditorType.Block;
                }
                else if (tagString == "EVENT")
                {
                    this.builderController.currentEditorType = BuilderController.EditorType.Event;
                    // Event names need at least two underscore segments here, otherwise indexing
                    // the second one throws.
                    if (tagInfo[1].ToUpper() == "CHARACTER")
                    {
                        this.builderController.currentEditorType = BuilderController.EditorType.Character;
                    }
                    else if (tagInfo[1].ToUpper() == "TRANSFER")
                    {
                        builderController.UpdateTransferName();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Palette entry chosen last. Its count drops for each block placed, and MinusEditorUIItemCount
    /// expects it to be set.
    /// </summary>
    EditorUIItem editorUIItem;

    /// <summary>
    /// (-1,-1,-1) marks that no press is in progress. Otherwise this holds the local position of
    /// the pressed object, and the normal below holds the face that was hit, so position plus
    /// normal is the empty cell next to that face.
    /// </summary>
    private Vector3 rayHitObjectPosition = new Vector3(-1, -1, -1);
    private Vector3 rayHitObjectNoraml = new Vector3(-1, -1, -1);

    /// <summary>
    /// Last hovered position handled by AddBlock, so the preview is rebuilt only when the pointer
    /// moves onto another object.
    /// </summary>
    private Vector3 lastRayHitObjectPosition = new Vector3(-1, -1, -1);

    /// <summary>
    /// Set once a drag preview exists, so the release in Update knows to turn the preview into real
    /// blocks.
    /// </summary>
    private bool dragBuildFlag = false;

    /// <summary>
    /// Cells of the current preview rectangle, in the order AddBlock generated them.
    /// </summary>
    List<Vector3> willBuildBlocks = new List<Vector3>();

    /// <summary>
    /// Every item whose count has been lowered, keyed by GameObject name, so erasing a block of a
    /// kind not currently selected can still give its count back.
    /// </summary>
    Dictionary<string, EditorUIItem> editorUIItems = new Dictionary<string, EditorUIItem>();
    /// <summary>
    /// When the incoming model carries a level, the world is built from it. Its load callback
    /// clears history and records, making the loaded level the first undo entry. The record after
    /// that covers the case with no level, so history starts with at least one entry.
    /// </summary>
    void Start()
    {
        editorRequireModel = GameSceneManager.GetCurrentSceneObject() as EditorRequireModel;
        if (editorRequireModel == null)
        {
            editorRequireModel = new EditorRequireModel();
        }

        if (editorRequireModel.gameModel != null)
        {
            builderController.BuildWorld(editorRequireModel.gameModel, false, (model) =>
            {
                levelController.Load(model);
                editroHistoryController.ClearHistory();
                editroHistoryController.Record();
            });
        }
        // The official-only UI is shown just when the editor was opened for official levels.
        levelController.OfficialMode.SetActive(editorRequireModel.type == EditorRequireModel.EditorForWho.Official);
        editroHistoryController.Record();

        foreach (Toggle toggle in editorModeToggles)
        {
            toggle.onValueChanged.AddListener((isOn) => OnToggleClick(toggle, null));
        }
    }

    /// <summary>
    /// The raycast block runs first, so on a release frame DragBuildMode still sees the press start
    /// and can place events and characters or rotate. Only after that is the press info reset and a
    /// drag result committed.
    /// </summary>
    void Update()
    {
        //编辑器除去双指触控
        if (Input.touchCount >= 2)
            return;

        // The hovered object comes from a physics raycast, so only colliders can be edited. When
        // nothing is hit, no drag step runs this frame.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            var go = hit.collider.gameObject;
            // A new press (left or middle button, or a first touch beginning) stores the pressed
            // object and face, unless it lands on UI. In that case the press is cancelled and the
            // rest of the frame skipped.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                bool pointerOverUI = Input.touchCount > 0
                    ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)
                    : EventSystem.current.IsPointerOverGameObject();
                if (!pointerOverUI)
                {
                    this.rayHitObjectPosition = go.transform.localPosition;
                    this.rayHitObjectNoraml = hit.normal;
                }
                else
                {
                    ResetRayInfo();
                    return;
                }
            }
            // While a press is active, each frame passes the hovered object's local position on.
            // The grid arrays in BuilderController are indexed by these positions.
            if (rayHitObjectPosition != new Vector3(-1, -1, -1))
            {
                DragBuildMode(go.transform.localPosition);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            ResetRayInfo();
        }
        //检查是否拖动搭建
        if (Input.GetMouseButtonUp(0))
        {
            if (currentMode == EditorMode.Build)
            {
                if (builderController.currentEditorType == BuilderController.EditorType.Block)
                {
                    if (dragBuildFlag == true)
                    {
                        dragBuildFlag = false;
                        // Each preview cell is swapped for a real block: removing the temporary
                        // one returns a count and building the real one takes it again, so the net
                        // change stays one per cell. The whole drag becomes a single history
                        // entry.
                        foreach (var worldWillBuildPosition in willBuildBlocks)
                        {
                            DestoryAllTempBlocks(worldWillBuildPosition);
                            builderController.BuildBlock(worldWillBuildPosition, builderController.currentBuildName);
                            MinusEditorUIItemCount();
                        }
                        editroHistoryController.Record();
                    }
                }
            }

        }

        //搭建记录 与历史记录打包（也是存档功能）
        if (Input.GetMouseButtonUp(0))
        {
            // A drag erase may remove many cells while the button is held. DestoryBlock only
            // raises a flag, and the history is recorded once here on release.
            if (currentMode == EditorMode.Destory)
            {
                if (destoryNeedRecord)
                {
                    destoryNeedRecord = false;
                    editroHistoryController.Record();
                }
            }
        }
    }
    private bool IsPointerOverGameObject;
    /// <summary>
    /// Set by DestoryBlock whenever a cell was removed, cleared when the erase is recorded.
    /// </summary>
    private bool destoryNeedRecord = false;

    /// <summary>
    /// 重置射线信息
    /// </summary>
    private void ResetRayInfo()
    {
        // Puts all three positions back to the no-press sentinel. Called on release and on a press
        // over UI.
        lastRayHitObjectPosition = new Vector3(-1, -1, -1);
        rayHitObjectNoraml = new Vector3(-1, -1, -1);
        rayHitObjectPosition = new Vector3(-1, -1, -1);
    }

    /// <summary>
    /// 添加方块
    /// </summary>
    /// <param name="pos"></param>
	private void AddBlock(Vector3 pos)
    {
        // Builds the drag preview, a rectangle on X and Z between the cell beside the pressed face
        // and the hovered position. Its height is the pressed cell's plus the normal's Y, and the
        // hovered position's own height is ignored. Example: pressing the top of the block at
        // (2,0,3) with normal (0,1,0) starts at (2,1,3); hovering the block at (4,0,1) gives x 2
        // to 4 and z 1 to 3 at y 1, nine temporary blocks, each lowering the selected item's
        // count.
        if (lastRayHitObjectPosition == pos)
            return;

        lastRayHitObjectPosition = pos;
        dragBuildFlag = true;
        // The old preview is removed first, which hands its counts back, so the count reflects
        // only the current rectangle.
        foreach (var willBuildPos in willBuildBlocks)
        {
            DestoryAllTempBlocks(willBuildPos);
        }

        List<Vector3> willBuildPositions = new List<Vector3>();
        // Bounds are cast to int, so fractional positions truncate toward zero.
        var dragX = (int)Mathf.Max(this.rayHitObjectPosition.x + this.rayHitObjectNoraml.x, pos.x);
        var dragZ = (int)Mathf.Max(this.rayHitObjectPosition.z + this.rayHitObjectNoraml.z, pos.z);
        var dragMinX = (int)Mathf.Min(this.rayHitObjectPosition.x + this.rayHitObjectNoraml.x, pos.x);
        var dragMinZ = (int)Mathf.Min(this.rayHitObjectPosition.z + this.rayHitObjectNoraml.z, pos.z);

        for (var x = dragMinX; x <= dragX; x++)
        {
            for (var z = dragMinZ; z <= dragZ; z++)
            {
                var worldWillBuildPosition = new Vector3(x, this.rayHitObjectPosition.y + this.rayHitObjectNoraml.y, z);
                willBuildPositions.Add(worldWillBuildPosition);
            }
        }
        willBuildBlocks = willBuildPositions;
        foreach (var worldWillBuildPosition in willBuildPositions)
        {
            builderController.BuildBlock(worldWillBuildPosition, builderController.currentBuildName, tempModel: true);
            MinusEditorUIItemCount();
        }
    }

    /// <summary>
    /// Places on top of the hovered object, one cell up. The history entry and count change happen
    /// only if BuildBlock reports success. Clearing the press start first means no further frame of
    /// this press reaches DragBuildMode.
    /// </summary>
    private void AddEvent(Vector3 pos)
    {
        rayHitObjectPosition = new Vector3(-1, -1, -1);
        pos += Vector3.up;
        var isSuccess = builderController.BuildBlock(pos, builderController.currentBuildName);
        if (isSuccess)
        {
            editroHistoryController.Record();
            MinusEditorUIItemCount();
        }
    }

    /// <summary>
    /// Same placement as AddEvent, one cell above the hovered object, but characters leave palette
    /// counts alone.
    /// </summary>
    private void AddCharacter(Vector3 pos)
    {
        rayHitObjectPosition = new Vector3(-1, -1, -1);
        pos += Vector3.up;
        var isSuccess = builderController.AddCharacter(pos, builderController.currentBuildName);
        if (isSuccess)
        {
            editroHistoryController.Record();
        }
    }

    /// <summary>
    /// Block building and erasing act on every frame the left button is held, so they follow the
    /// drag. Events, characters and rotation act only on the release frame, once per click.
    /// </summary>
    private void DragBuildMode(Vector3 pos)
    {
        if (currentMode == EditorMode.Build)
        {
            if (Input.GetMouseButton(0))
            {
                if (builderController.currentEditorType == BuilderController.EditorType.Block)
                {
                    AddBlock(pos);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (builderController.currentEditorType == BuilderController.EditorType.Event)
                {
                    AddEvent(pos);
                }
                if (builderController.currentEditorType == BuilderController.EditorType.Character)
                {
                    AddCharacter(pos);
                }
            }
        }
        else if (currentMode == EditorMode.Destory)
        {
            if (Input.GetMouseButton(0))
            {
                DestoryBlock(pos);
            }
        }
        else if (currentMode == EditorMode.Rotate)
        {
            if (Input.GetMouseButtonUp(0))
            {
                RotateBlock(pos);
            }
        }
    }

    /// <summary>
    /// 摧毁方块
    /// </summary>
    /// <param name="pos"></param>
    public void DestoryBlock(Vector3 pos)
    {
        // Public because the history controller also removes cells through it. During a press the
        // height is pinned to the layer first pressed, so a drag erase stays on one level:
        // pressing at y 2 and moving over the object at (5,0,5) clears (5,2,5). With no press
        // active, as when called from history, the given position is used unchanged.
        if (rayHitObjectPosition == new Vector3(-1, -1, -1))
        {
            pos = new Vector3(pos.x, pos.y, pos.z);
        }
        else
        {
            pos = new Vector3(pos.x, rayHitObjectPosition.y, pos.z);
        }

        var mapModel = builderController.GetMapModel(pos);

        //摧毁方块时也摧毁放在其上的物体
        DestoryEvent(pos);

        if (mapModel != null)
        {
            GameObject.Destroy(mapModel.cell.gameObject);
            // Clearing the slot in cells keeps the grid array in step with the destroyed object.
            builderController.cells[(int)pos.x, (int)pos.y, (int)pos.z] = null;
            destoryNeedRecord = true;

            DestoryEvent(pos + Vector3.up);

            Debug.Log(mapModel.name);
            // One count goes back to the palette entry named like the removed model.
            IncreaseEditorUIItemCount(mapModel.name);
        }
    }

    /// <summary>
    /// 摧毁方块时摧毁方块上的event物件
    /// </summary>
    /// <param name="pos"></param>
    private void DestoryEvent(Vector3 pos)
    {
        // Only non-block models are removed here, so calling it on a block's own cell leaves the
        // block to DestoryBlock.
        var mapModel = builderController.GetMapModel(pos);
        var characterModel = builderController.GetCharacterModel(pos);

        if (mapModel != null && mapModel.type != MapModel.Type.Block)
        {
            GameObject.Destroy(mapModel.cell.gameObject);
            builderController.cells[(int)pos.x, (int)pos.y, (int)pos.z] = null;

            switch (mapModel.type)
            {
                // A portal's name carries a 1-based slot number in its third underscore segment,
                // so "Event_Transfer_3" frees eventTransfers[2]. A linked portal, stored in
                // relation, is removed with it and its slot freed as well, so paired portals
                // vanish together.
                case MapModel.Type.Transfer:
                    // 摧毁时需要回收传送门
                    builderController.eventTransfers[int.Parse(mapModel.name.Split(new char[] { '_' })[2]) - 1] = new Vector3(-1, -1, -1);
                    if (mapModel.relation != new Vector3(-1, -1, -1))
                    {
                        var relationMapModel = builderController.GetMapModel(mapModel.relation);
                        builderController.eventTransfers[int.Parse(relationMapModel.name.Split(new char[] { '_' })[2]) - 1] = new Vector3(-1, -1, -1);
                        GameObject.Destroy(relationMapModel.cell.gameObject);
                        builderController.cells[(int)mapModel.relation.x, (int)mapModel.relation.y, (int)mapModel.relation.z] = null;
                    }
                    builderController.UpdateTransferName();

                    break;
                // Removing an end or chip cell makes the builder re-evaluate the end state.
                case MapModel.Type.End:
                case MapModel.Type.Chip:
                    builderController.UpdateEndState();
                    break;
                default:
                    break;
            }
        }

        // The character list is treated as holding one character: the object at index 0 is
        // destroyed and the whole list cleared.
        if (characterModel != null)
        {
            GameObject.Destroy(builderController.characters[0].cell);
            builderController.characters.Clear();
        }
    }

	/// <summary>
	/// Removes the preview block at one cell after snapping the position to the voxel grid. It
	/// gives one count back to the selected item and clears the slot in tempCells. Any exception
	/// during lookup or removal is logged as a warning and dropped, so the loops in Update and
	/// AddBlock go on with the other cells.
	/// </summary>
	private void DestoryAllTempBlocks(Vector3 v3)
	{
		try
		{
            v3 = Helper.FilterPositionToVoxel(v3);
			GameObject tempGameObject = builderController.GetTempMapModel(new Vector3(v3.x, v3.y, v3.z)).cell.gameObject;
			if (tempGameObject != null)
			{
				GameObject.Destroy(tempGameObject);
				editorUIItem.IncreaseCount();
			}
			builderController.tempCells[(int)v3.x, (int)v3.y, (int)v3.z] = null;
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}

    /// <summary>
    /// 旋转方块
    /// </summary>
    /// <param name="pos"></param>
    private void RotateBlock(Vector3 pos)
    {
        // A model with a rotatable block cell takes precedence; only when there is none is a
        // character at the position turned to its next facing. The stored rotateY is the
        // callback's Y angle truncated to int.
        var mapModel = builderController.GetMapModel(pos);
        var characterEventModel = builderController.GetCharacterModel(pos);

        if (mapModel != null && mapModel.blockCell != null)
        {
            //带Y轴旋转的物件 方块和transfer
            // Recorded once the turn has finished, so the record holds the new angle.
            mapModel.blockCell.Rotate((v3) =>
            {
                mapModel.rotateY = (int)(v3.y);
                editroHistoryController.Record();
            });
        }
        else if (characterEventModel != null && characterEventModel.characterCell != null)
        {
            characterEventModel.characterCell.RotateToNext((v3) =>
            {
                characterEventModel.rotateY = (int)(v3.y);
                editroHistoryController.Record();
            });
        }
    }


    /// <summary>
    /// 记录 元素数量
    /// </summary>
    /// <param name="name"></param>
    void IncreaseEditorUIItemCount(string name)
    {
        // The selected entry is credited when its GameObject name matches. Otherwise the entry is
        // looked up among those registered by MinusEditorUIItemCount, and a name never placed in
        // this session is ignored.
        Debug.Log(name + "    " + editorUIItem?.gameObject.name);
        if (editorUIItem != null && name == editorUIItem.gameObject.name)
        {
            editorUIItem.IncreaseCount();
        }
        else
        {
            if (editorUIItems.ContainsKey(name))
                editorUIItems[name].IncreaseCount();
        }
    }

    /// <summary>
    /// Needs a selected palette entry. It is registered by name here so erasing can still find it
    /// after another entry is chosen.
    /// </summary>
    void MinusEditorUIItemCount()
    {
        editorUIItem.MinusCount();
        if (!editorUIItems.ContainsKey(editorUIItem.gameObject.name))
        {
            editorUIItems.Add(editorUIItem.gameObject.name, editorUIItem);
        }
    }

    /// <summary>
    /// Rebuilds the map from the filename field, and empty input shows an alert. Input beginning
    /// with a fixed remote address is fetched over HTTP and parsed as JSON, with failures ignored;
    /// any other text goes to BuilderController.Load. Both paths restart the MapEditor on the map
    /// first. Once loaded, they reset history so the loaded level is the only entry.
    /// </summary>
    public void Reload()
    {
        if (filenameField.text.Length == 0)
        {
            AlertViewManager.ShowAlertView("错误", true, "Canvas").SetMessage("输入关卡配置文件名");
            return;
        }

        if (filenameField.text.StartsWith("https://static.zendenix.cn/teltenia"))
        {
            HttpRequest.Instance.GET(filenameField.text, true, (text) =>
            {
                //解决阵亡时 如果有地图改变问题  重制地图
                builderController.map.GetComponent<MapEditor>().Restart();
                builderController.BuildWorld(GameModel.LoadFromJson(text), false, (model) =>
                 {
                     levelController.Load(model);
                     editroHistoryController.ClearHistory();
                     editroHistoryController.Record();
                 });
            }, (error, message) =>
            {

            });
        }
        else
        {
            builderController.map.GetComponent<MapEditor>().Restart();
            builderController.Load(filenameField.text, (model) =>
            {
                levelController.Load(model);
                editroHistoryController.ClearHistory();
                editroHistoryController.Record();
            });
        }

    }

    /// <summary>
    /// Opens the telteNia scene with no level handed over.
    /// </summary>
    public void telteNia()
    {
        GameSceneManager.LoadScene("telteNia");
    }

    /// <summary>
    /// 清除全部方块
    /// </summary>
    public void ClearAll()
    {
        // Clears the map by reloading the editor scene, with no scene argument passed.
        GameSceneManager.LoadScene("mapEditor");
    }

    /// <summary>
    /// User levels keep the block list chosen in LevelController and are written as JSON to
    /// StreamingAssets/Levels/&lt;level filename&gt;.json. Other editor types upload the same JSON
    /// and report the result in a toast.
    /// </summary>
    public void Save()
    {
        var setting = SetupGameMode();
        if (editorRequireModel.type == EditorRequireModel.EditorForWho.User)
        {
            setting.canUseBlocks = levelController.GetCanUseBlocks();
        }

        string json = JsonUtility.ToJson(setting);
        Debug.Log(json);
        if (editorRequireModel.type == EditorRequireModel.EditorForWho.User)
        {
            File.WriteAllText(Application.streamingAssetsPath + "/Levels/" + levelController.filename.text + ".json", json);
            AlertViewManager.ShowToast("本地保存成功!");
        }
        else
        {
            UploadManager.UploadLevelConfig("101", System.Text.Encoding.Default.GetBytes(json), (url) =>
           {
               Debug.Log(url);
               AlertViewManager.ShowToast("云端保存成功!");
           }, () =>
           {
               AlertViewManager.ShowToast("云端保存失败!");

           });
        }
    }

    /// <summary>
    /// Saves before leaving for the home scene.
    /// </summary>
    public void Exit()
    {
        Save();
        GameSceneManager.LoadScene("home");
    }

    /// <summary>
    /// Starts a test play of the level in the telteNia scene. The level is saved first, even when
    /// the character check below then stops the switch. The config is a fresh snapshot named after
    /// the filename field, and its checked block types are set to Red and Blue whatever the map
    /// holds.
    /// </summary>
    public void Next()
    {
        Save();
        telteNiaRequireModel requireModel = new telteNiaRequireModel();

        requireModel.editorMode = editorRequireModel.type;
        requireModel.levelConfig = SetupGameMode();
        requireModel.levelConfig.name = levelController.filename.text;

        if (editorRequireModel.type == EditorRequireModel.EditorForWho.User)
        {
            requireModel.levelConfig.canUseBlocks = levelController.GetCanUseBlocks();
        }

        requireModel.levelConfig.blockCheck = new List<string>() { "Red", "Blue" };

        // A level without a character cannot be started, so an alert asks for one on the start
        // block.
        if (requireModel.levelConfig.characters.Count == 0)
        {
            AlertViewManager.ShowAlertView("错误", true, "Canvas").SetMessage("请将角色放置在起点方块上");
            return;
        }
        else
        {
            GameSceneManager.LoadScene("telteNia", requireModel);
        }
    }

    /// <summary>
    /// Reopens the editor for a user-made level.
    /// </summary>
    public void UserMode()
    {
        EditorRequireModel requireModel = new EditorRequireModel();
        requireModel.type = EditorRequireModel.EditorForWho.User;
        GameSceneManager.LoadScene("mapEditor", requireModel);
    }

    /// <summary>
    /// Collects which of the Red and Blue types appear among the cells, each at most once because
    /// dictionary keys dedupe them. A map with neither gives an empty list.
    /// </summary>
    public List<string> GetBlockCheckType()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        var currentMap = builderController.GetAllCells();

        foreach (var item in currentMap)
        {
            if (item.type == MapModel.Type.Red)
            {
                dict["Red"] = "Red";
            }
            else if (item.type == MapModel.Type.Blue)
            {
                dict["Blue"] = "Blue";
            }
        }
        List<string> result = new List<string>();
        foreach (string key in dict.Keys)
        {
            result.Add(key);
        }
        return result;
    }

    /// <summary>
    /// Snapshots the current level into a new GameModel; history records, history diffs, Save and
    /// Next all build on it.
    /// </summary>
    public GameModel SetupGameMode()
    {
        GameModel gameModel = new GameModel();
        if (editorRequireModel.type == EditorRequireModel.EditorForWho.User)
        {
            gameModel.name = "101";
        }
        gameModel.name = levelController.GetLevelName();
        gameModel.blocks = builderController.GetAllCells();
        // Blocks are ordered by x + z, largest first: (3,0,1) with sum 4 comes before (0,0,2) with
        // sum 2.
        gameModel.blocks.Sort((model1, model2) =>
        {
            return (model2.position.x + model2.position.z).CompareTo(model1.position.x + model1.position.z);
        });
        // This is the builder's own list, not a copy. Each character gets its position written out
        // as a string for serialization.
        gameModel.characters = builderController.characters;
        foreach (MapModel character in gameModel.characters)
        {
            character.positionString = character.position.ToString();
        }
        gameModel.skybox = builderController.skyboxName;
        // Default program blocks and repeat counts 2 to 12. The "if" block is dropped below when
        // the map has no Red or Blue cell to test.
        gameModel.canUseBlocks = new List<string>() { "move", "rotate L", "rotate R", "jump", "if", "repeat" };
        gameModel.repeatTimes = new string[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };
        gameModel.blockCheck = GetBlockCheckType();
        gameModel.blockyData = builderController.gameModel.blockyData;
        if (gameModel.blockCheck.Count == 0)
        {
            try
            {
                gameModel.canUseBlocks.Remove("if");
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
        return gameModel;
    }
}
