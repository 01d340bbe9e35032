using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using telteNia;

/// <summary>
/// 关卡配置: the set-up of the play scene ("telteNia"). It reads the telteNiaRequireModel handed
/// on by GameSceneManager: a level id ("1-2") opens Levels/&lt;id&gt;.json, and the editor's
/// levelConfig is played as it is in the Test state. Once the world stands it fills the toolbox,
/// the repeat and if options and the task panel, then sets LoadComplete, which lets the buttons
/// and the guide (InitGuide) start.
/// </summary>
public class GameConfig : MonoBehaviour
{
    /// <summary>
    /// Id of the open level, "section-level" (in the Test state the editor's level name). Static
    /// so the result scene and the managers can read it after the play scene has gone.
    /// </summary>
    public static string currentLevel;

    public enum GameState
    {
        /// <summary>
        /// 正常游戏
        /// </summary>
        Normal,
        /// <summary>
        /// 播放提示
        /// </summary>
        Tip,
        /// <summary>
        /// 编辑器试玩
        /// </summary>
        Test,
        /// <summary>
        /// 编辑
        /// </summary>
        Edit
    }

    public GameState gameState = GameState.Normal;

    /// <summary>
    /// The level being played; Restart and the hint rebuild the world from it.
    /// </summary>
    public GameModel gameModel;

    public BuilderController builderController;

    public telteNiaCameraController cameraController;

    /// <summary>
    /// Fills the toolbox; looked up in the scene when not assigned.
    /// </summary>
    public BlocklyConfig blocklyConfig;

    /// <summary>
    /// True once the hint is bought for this level; ShowTips then plays it.
    /// </summary>
    public bool TipsFlag = false;

    /// <summary>
    /// True once world, toolbox and task panel are set up.
    /// </summary>
    public bool LoadComplete = false;

    private telteNiaRequireModel requireModel;

    /// <summary>
    /// currentLevel is set here, before any Start of the scene reads it (GameController picks the
    /// music by chapter, ButtonPanel shows the level). The scene's entry is left in place, so
    /// loading "telteNia" again without an argument replays the same level.
    /// </summary>
    void Awake()
    {
        requireModel = GameSceneManager.GetCurrentSceneObject() as telteNiaRequireModel;
        if (requireModel != null && requireModel.levelConfig != null)
        {
            gameState = GameState.Test;
            gameModel = requireModel.levelConfig;
            currentLevel = requireModel.levelConfig.name;
        }
        else if (requireModel != null && !string.IsNullOrEmpty(requireModel.level))
        {
            gameState = GameState.Normal;
            currentLevel = requireModel.level;
        }
        else if (string.IsNullOrEmpty(currentLevel))
        {
            // Opened with nothing handed on: the first level.
            currentLevel = "1-1";
        }
    }

    /// <summary>
    /// Waits one frame so the builder has made its grids and found its resources in its own
    /// Start. The set-up runs when the first character stands on the map.
    /// </summary>
    IEnumerator Start()
    {
        if (blocklyConfig == null)
        {
            blocklyConfig = FindObjectOfType<BlocklyConfig>();
        }
        yield return null;

        if (gameState == GameState.Test)
        {
            Debug.Log("test level " + currentLevel + " (" + requireModel.editorMode + ")");
            builderController.BuildWorld(gameModel, false, SetupLevel);
        }
        else
        {
            builderController.Load(currentLevel, SetupLevel);
        }
    }

    /// <summary>
    /// The builder reports once per character, so only the first call sets up.
    /// </summary>
    void SetupLevel(GameModel model)
    {
        if (LoadComplete)
        {
            return;
        }
        gameModel = model;

        //积木选项：重复次数与条件颜色
        RepeatConfig.repeatTimes = model.repeatTimes;
        IfConfig.blockCheck = model.blockCheck != null ? model.blockCheck : new List<string>();

        //工具箱
        blocklyConfig.ReadBlocks(model.canUseBlocks != null ? model.canUseBlocks : new List<string>());

        //任务面板
        WorkspaceManager.Instance.BlockDataController.InitTaskPanel();

        //指引从第一步开始
        if (WorkspaceManager.Instance.guideManager != null)
        {
            WorkspaceManager.Instance.guideManager.ResetData();
        }

        LoadComplete = true;
    }

    /// <summary>
    /// Hands the failure hints (Resources ScriptableObjectData/GuideModel_fail1 and _fail5) to
    /// the guide for the 1st and 5th failure, and starts the level's own guide
    /// (GuideModel_&lt;level&gt;) when there is one. Called again after each reset; the guide
    /// itself ignores a new config once it has begun.
    /// </summary>
    public void InitGuide()
    {
        GuideManager guideManager = WorkspaceManager.Instance.guideManager;

        StartCoroutine(GuideModel.GetGuideModeWithLevel("fail1", (model) =>
        {
            if (model != null)
            {
                guideManager.LoadGuideFail(1, model.guideConfig);
            }
        }));
        StartCoroutine(GuideModel.GetGuideModeWithLevel("fail5", (model) =>
        {
            if (model != null)
            {
                guideManager.LoadGuideFail(5, model.guideConfig);
            }
        }));

        StartCoroutine(GuideModel.GetGuideModeWithLevel(currentLevel, (model) =>
        {
            if (model != null && model.guideConfig != null && model.guideConfig.Count > 0)
            {
                guideManager.SetGuideConfig(model.guideConfig);
            }
        }));
    }
}
