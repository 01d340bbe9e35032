/*
 * Runs a block-programming puzzle level. Commands marked with Command attributes, such as move,
 * jump and rotate, look up a character in BuilderController, log the action to
 * GameRecordController and return the character's animation task. Each command overwrites the
 * shared character field. Finish and PickEnd decide the outcome by scanning every grid cell for
 * End cells. A win in Normal state waits, animates and posts the records to the server, while a
 * win in Test state writes the level file. ShowTips rebuilds the map and replays the stored
 * solution, with tipsShowing and tipsClosing keeping one tip run active at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using BlockInterpreter;
using System.Threading.Tasks;
using UnityEngine.Events;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening.Core;
using LitJson;
/// <summary>
/// 游戏控制类，负责游戏的全部状态和方法控制
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Taken from config in Start, so every command and check needs Start to have run first.
    /// </summary>
    private BuilderController builderController;
    /// <summary>
    /// 背景音乐
    /// </summary>
    public telteNiaAudioController audioController;
    public GameConfig config;
    public start_btn blocklyController;
    private int collectChipCount;

    private BoxCharacter character;
    /// <summary>
    /// Divides both delays in GoResult. At a value of 2, the waits become 0.3 s and 0.7 s.
    /// </summary>
    public static float gameSpeed = 1;

    void Start()
    {
        builderController = config.builderController;
        ResetGuideTarget();
        PlayMusic();

    }

    /// <summary>
    /// Clears the static drag and touch state that GuideDetect keeps between interactions.
    /// </summary>
    public void ResetGuideTarget()
    {
        GuideDetect.touchBlock = null;
        GuideDetect.dragBlock = null;
        GuideDetect.isDragRemove = false;
    }

    /// <summary>
    /// 指令方法
    /// 游戏开始积木指令
    /// </summary>
    [Command("restart")]
    public void StartGame()
    {
        config.cameraController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the level from config.gameModel and clears the chip count and the tip flags. A Tip
    /// state drops back to Normal so that a later Finish can judge the run.
    /// </summary>
    public Task Restart()
    {
        config.cameraController.gameObject.SetActive(true);
        if (config.gameState == GameConfig.GameState.Tip) config.gameState = GameConfig.GameState.Normal;

        // The result is set right after BuildWorld is called, so the returned task is already
        // complete and awaiting callers do not wait on any build callback.
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        builderController.map.GetComponent<MapGrid>().DestroyMap();
        builderController.BuildWorld(config.gameModel, false, null);
        collectChipCount = 0;
        tcs.TrySetResult(true);
        tipsShowing = false;
        tipsClosing = false;

        // Removes a tip icon left over from an earlier tip replay.
        if(tipActionIcon != null){
                Destroy(tipActionIcon.gameObject,0f);
        }
        return tcs.Task;
    }

    /// <summary>
    /// Passes the current action to the tip icon so that it shows which step is running. It returns
    /// early when no icon exists in Normal or Test state.
    /// </summary>
    private void UpdateTipActionIconState(TipActionIcon.TipActionType type)
    {
        if (tipActionIcon == null)
        {
            if (config.gameState == GameConfig.GameState.Normal || config.gameState == GameConfig.GameState.Test)
            {
                return;
            }
        }
        tipActionIcon.SetState(type);
    }

    /// <summary>
    /// 指令方法
    /// 小人跳跃指令
    /// </summary>
    [Command("jump")]
    public Task Jump(int characterId = 0)
    {
        //形成行为记录的码
        WorkspaceManager.Instance.GameRecordController.ReocrdAction(GameRecordController.ActionType.jump);
        character = builderController.characters[characterId].characterCell;
        UpdateTipActionIconState(TipActionIcon.TipActionType.Jump);
        return character.jump();
    }


    /// <summary>
    /// Select calls Move once for each id, starting every move together and logging a move action
    /// for each. WhenAll finishes when the last move does. Afterwards, the character field holds
    /// the character of the last id.
    /// </summary>
    [Command("multimove")]
    public Task MultiMove(int[] charIds)
    {
        Task[] tasks = charIds.Select(Move).ToArray();
        return Task.WhenAll(tasks);
    }

    /// <summary>
    /// 指令方法
    /// 小人向前走指令
    /// </summary>
    [Command("move")]
    public Task Move(int characterId = 0)
    {
        //形成行为记录的码
        WorkspaceManager.Instance.GameRecordController.ReocrdAction(GameRecordController.ActionType.move);
        character = builderController.characters[characterId].characterCell;
        UpdateTipActionIconState(TipActionIcon.TipActionType.Move);
        return character.MoveTo();
    }

    /// <summary>
    /// 指令方法
    /// 小人向左 右旋转90度指令
    /// </summary>
    [Command("rotate")]
    public Task Rotate(int characterId, BoxCharacter.RotateType rotateType)
    {
        // Only Left90 and Right90 log an action and update the tip icon. Any other rotate type
        // still reaches character.Rotate.
        switch (rotateType)
        {
            case BoxCharacter.RotateType.Left90:
                //形成行为记录的码
                WorkspaceManager.Instance.GameRecordController.ReocrdAction(GameRecordController.ActionType.left);
                UpdateTipActionIconState(TipActionIcon.TipActionType.Left);
                break;
            case BoxCharacter.RotateType.Right90:
                //形成行为记录的码
                WorkspaceManager.Instance.GameRecordController.ReocrdAction(GameRecordController.ActionType.right);
                UpdateTipActionIconState(TipActionIcon.TipActionType.Right);
                break;

        }
        character = builderController.characters[characterId].characterCell;
        return character.Rotate(rotateType);
    }

    /// <summary>
    /// 判断角色是否站在某个类型的方格上
    /// 默认判断 “cube”
    /// </summary>
    /// <returns></returns>
    [Command("if_stand_in")]
    public bool CheckIfStandIn(int characterId, MapModel.Type type)
    {
        character = builderController.characters[characterId].characterCell;
        // Looks at the cell one unit below the character, which is the block it stands on. No cell
        // there gives false.
        MapModel model = builderController.GetMapModel(character.transform.localPosition + Vector3.down);
        if (model == null)
            return false;
        // The requested type is moved three places along MapModel.Type before the comparison, so a
        // value n matches a cell whose type value is n + 3.
        return model.type == type + 3;
    }

    /// <summary>
    /// 判断所有的终点方块是否已全部走到
    /// 判断小人所在方块是否是终点方块
    /// </summary>
    public void Finish()
    {
        // Only Normal state is judged here. Tip and Test runs are handled by TFinish and PickEnd.
        if (config.gameState == GameConfig.GameState.Normal)
        {
            if (CheckAllEndPicked())
            {
                GameSuccess();
            }
            else
            {
                GameFailure();
            }
        }
    }

    public void TFinish()
    {


        // In a tip replay, shows a toast whose destroy callback clears tipsClosing, then schedules
        // TipFinish.
        if (config.gameState == GameConfig.GameState.Tip)
        {
            AlertViewManagerExtension.SetDestoryAction(
                AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(61), "Canvas"), "BlocklyRootCanvas"),
                () =>
                {
                    tipsClosing = false;
                });
            // Stopping by name before starting leaves at most one pending TipFinishs coroutine, so
            // repeated calls only restart the one-second wait.
            StopCoroutine("TipFinishs");
            StartCoroutine("TipFinishs");

        }
    }

    /// <summary>
    /// Ends a tip replay. tipsClosing lets only the first call after the toast remove the icon and
    /// reset the start button, and the toast's destroy action clears the flag again.
    /// </summary>
    public void TipFinish()
    {
        tipsShowing = false;
        if (tipsClosing == false)
        {
            tipsClosing = true;
             if(tipActionIcon != null){
                     Destroy (tipActionIcon.gameObject,0f);
            }
            WorkspaceManager.Instance.start_btn.resetBtn.ResetBtnClick(false);
        }
    }

    IEnumerator TipFinishs()
    {
        yield return new WaitForSeconds(1f);
        TipFinish();
    }

    
    /// <summary>
    /// 仅在游戏过程中显示一次提示，不计分
    /// </summary>
    public void ShowTips()
    {
         //游戏中先计金币为分， 0 为购买状态，点击则到提示界面购买，1代表已购，直接执行
        if (WorkspaceManager.Instance.GameController.config.TipsFlag == false)
        {
             // The hint is bought with coins, so the player needs at least the price of item 101
             // before the purchase dialog opens.
             if(SingletonTemplate<CoinManager>.Instance.CoinValue >= SingletonTemplate<ItemManager>.Instance.itemsDict[101].priceValue)
             {
                     if (!string.IsNullOrEmpty(config.gameModel.blockyData))
                    {
                        BuyTipsController buyTipsController = null;
                        AlertView _alertView = AlertViewManagerExtension.SetContentView(AlertViewManager.ShowAlertView(null, true, "BlocklyRootCanvas"), BuyTipsPrefab, (GameObject obj) =>
                        {
                            buyTipsController = obj.GetComponent<BuyTipsController>();
                        });
                            // Relies on SetContentView having already run the callback, because
                            // buyTipsController is only assigned there.
                            buyTipsController.m_alertView = _alertView; 
                    }
                    else
                    {
                        AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(73), "Canvas"), "BlocklyRootCanvas");
                    }                 
             }
             else
             {
                AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast("金币不足，无法购买", "Canvas"), "BlocklyRootCanvas");
             }
                     
            return;
        }
      
        if (tipsShowing)
        {
            AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(69), "Canvas"), "BlocklyRootCanvas");
            return;
        }
        if (WorkspaceManager.Instance.start_btn.CheckState(RunStateType.isRunning))
        {
            AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(169), "Canvas"), "BlocklyRootCanvas");
            return;
        }
        
        Debug.Log(config.gameModel.blockyData);
        // The level's stored solution is parsed from JSON into block data, which DisplayTips later
        // replays.
        List<BlockData> blockData = LitJson.JsonMapper.ToObject<List<BlockData>>(config.gameModel.blockyData);
        
        if (blockData != null)
        {
            
            // Entering Tip state keeps Finish from judging the replay and picks the shader set by
            // SwitchShader.
            config.gameState = GameConfig.GameState.Tip;
            tipsShowing = true;
            // The start button stays disabled from the map rebuild until the tip icon exists.
            WorkspaceManager.Instance.start_btn.gameObject.GetComponent<Button>().interactable = false;
            builderController.map.GetComponent<MapGrid>().DestroyMap();

            builderController.BuildWorld(config.gameModel, false,
            (model) =>{
                int delay = 0;
                // Tweens an unused counter from 0 to 99 over 0.4 s purely as a delay, so the icon
                // and the replay start 0.4 s after the world is built.
                var tween = DOTween.To(() =>
                {
                    return delay;
                }, (x) =>
                {
                    delay = x;
                }, 99, 4 / 10f).OnComplete(() =>
                {
                    tipActionIcon = telteNia.Helper.CreateGameObject(WorkspaceManager.Instance.BlocklyRootCanvasTrans.gameObject,
                        tipActionIconGameObject).GetComponent<TipActionIcon>();
                    // The icon follows the first character only.
                    tipActionIcon.target = builderController.characters[0].characterCell.gameObject;
                    WorkspaceManager.Instance.start_btn.DisplayTips(blockData);
                    builderController.characters[0].characterCell.SwitchShader(config.gameState);

                   

                    WorkspaceManager.Instance.start_btn.gameObject.GetComponent<Button>().interactable = true;
                });

            });

        }
        else
        {
            AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(73), "Canvas"), "BlocklyRootCanvas");
            
        }

    }

    /// <summary>
    /// 获取不能触发的结束方块
    /// </summary>
    public void PickUnActiveEnd()
    {

        WorkspaceManager.Instance.GameRecordController.RecordBehavior(GameRecordController.BehaviorType.unactiveEnd);
    }

    public void PickEnd()
    {
        // Reaching the last end cell wins at once, in Normal state and in the editor's Test state.
        if (CheckAllEndPicked())
        {
            if (config.gameState == GameConfig.GameState.Normal || config.gameState == GameConfig.GameState.Test)
                GameSuccess();
        }
    }
    /// <summary>
    /// Once every chip has been picked, every End cell on the grid is switched on through
    /// SetEndActive.
    /// </summary>
    public void PickChip()
    {
        if (CheckAllChipPicked())
        {
            for (int x = 0; x < builderController.maxX; x++)
            {
                for (int y = 0; y < builderController.maxY; y++)
                {
                    for (int z = 0; z < builderController.maxZ; z++)
                    {
                        MapModel model = builderController.GetMapModel(new Vector3(x, y, z));
                        if (model != null && model.type == MapModel.Type.End)
                        {
                            model.chipCell.SetEndActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 游戏正常通关处理
    /// </summary>
    void GameSuccess()
    {
        // Runs in every state. The Test and Normal branches below add saving or the server upload.
        blocklyController.GameSuccess();

        //停止相机话动
        config.cameraController.gameObject.SetActive(false);
        // Read before the branches because both the Test save and the Normal upload use it.
        JsonData blockly = WorkspaceManager.Instance.GameRecordController.GetBlocklysData();
        if (config.gameState == GameConfig.GameState.Test)
        {

            //记录当前的积木数据, 因为积木的数据游戏过程中不会记录，Test模式会直接在编辑器的Json结束位置添加BlocklyData的字段
            config.gameModel.blockyData = WorkspaceManager.Instance.BlockDataController.RecordBlockData(new JsonData(string.Empty), new JsonData(string.Empty), new JsonData(string.Empty));

            //对数据进行json 编译
            string jsonA = UnityEngine.JsonUtility.ToJson(config.gameModel);
            // The level is written to StreamingAssets/Levels under the model's name. For a model
            // named "1-3", the path ends in /Levels/1-3.json.
            string filePath = Application.streamingAssetsPath + "/Levels/" + config.gameModel.name + ".json";
            //写入json原本应该在的文件夹
            System.IO.File.WriteAllText(filePath, jsonA);

            // Confirm loads the mapEditor scene and cancel loads home.
            AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowConfirmView("通关且保存提示成功, 点击确认返回编辑器界面, 取消返回主界面",
            () =>
            {
                telteNia.GameSceneManager.LoadScene("mapEditor", null);
            }, () =>
            {
                telteNia.GameSceneManager.LoadScene("home", null);
            }, null), "BlocklyRootCanvas");

            return;

        }

        if (config.gameState == GameConfig.GameState.Normal)
        {

            var behaviorData = WorkspaceManager.Instance.GameRecordController.GetBehaviorData();
             //行为集合合成 发送给服务器
            var actionData = WorkspaceManager.Instance.GameRecordController.GetActionsData();

            string json = WorkspaceManager.Instance.BlockDataController.RecordBlockData(behaviorData, actionData, blockly);
            // The ids of completed missions are collected now and later sent as "tasks" and used
            // to update the level status.
            List<int> motiId = WorkspaceManager.Instance.TaskPanel.CheckMissionComplete();

            StartCoroutine(GoResult(json, actionData, blockly, behaviorData, motiId));

        }
        

    }


  private IEnumerator GoResult(string _json, JsonData _action, JsonData _blockly, JsonData _behavior, List<int>_taskIds)
    {
        // The success animation starts after the first delay, and the upload waits for the second,
        // so the animation plays before the scene changes.
        yield return new WaitForSeconds(0.6f / gameSpeed);
        AfterPlaySuccess();
        yield return new WaitForSeconds(1.4f / gameSpeed);
        Debug.Log(_action.ToString());
        
        // Request body: the level id, the three record objects, the serialized block data and the
        // completed task ids.
        JsonData param = new JsonData();
        param["levelId"] = GameConfig.currentLevel;
        param["action"] = _action;
        param["block"] = _blockly;
        param["behavior"] = _behavior;
        param["blocks"] = _json;
        param["tasks"] = MathTool.PickData(_taskIds);
        Debug.Log(param["blocks"].ToString());

         SingletonTemplate<HttpRequest>.Instance.POST("/api/teltenia/level",param,false,
             (text) =>
             {
                 Debug.Log("success " + text);
                 var result = LitJson.JsonMapper.ToObject(text);
                 // The server reply must contain a "coin" field holding an integer. It is parsed
                 // twice, once for the coin grant and once for the result scene.
                 SingletonTemplate<CoinManager>.Instance.GainCoin(int.Parse(result["coin"].ToString()));
                 SingletonTemplate<SectionManager>.Instance.UpdataLevelStatus(GameConfig.currentLevel, _taskIds.ToArray());
                 SingletonTemplate<ShopManager>.Instance.UnlockSectionSkin();
                 telteNia.GameSceneManager.LoadScene("result", new ResultRequireModel(GameConfig.currentLevel,
                    WorkspaceManager.Instance.TaskPanel.GetShowTitiles(),int.Parse(result["coin"].ToString())
                 ));
             },
             (error,moessage) =>
             {
                 
                 // On a failed request, a dialog that cannot be closed offers retry or home. Retry
                 // restarts GoResult from the top, delays and success animation included.
                 AlertViewManagerExtension.SetCanClose(AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowConfirmView(SingletonTemplate<LanguageManager>.Instance.Get(164),
                     () =>
                     {
                         StartCoroutine(GoResult(_json, _action, _blockly, _behavior,_taskIds));
                     }, () =>
                     {
                         telteNia.GameSceneManager.LoadScene("home", null);
                     },null), "BlocklyRootCanvas"), false);

             }
             );
    }

    /// <summary>
    /// 游戏不能直接通关处理
    /// </summary>
    void GameFailure()
    {
        // Every character plays its failure animation, not only the one that last moved.
        foreach (MapModel character in builderController.characters)
        {
            character.characterCell.animator.Failure();
        }
        // The failure count is passed to the guide manager. Restart does not reset it.
        m_failCount++;//增加失败次数
        WorkspaceManager.Instance.guideManager.SetGuideFail(m_failCount);
        blocklyController.GameFailure();

    }

    /// <summary>
    /// 检查所有的宝石是否都被获取
    /// </summary>
    bool CheckAllChipPicked()
    {
        // Returns true when no Chip cell exists. The first unpicked chip found ends the scan.
        for (int x = 0; x < builderController.maxX; x++)
        {
            for (int y = 0; y < builderController.maxY; y++)
            {
                for (int z = 0; z < builderController.maxZ; z++)
                {
                    MapModel model = builderController.GetMapModel(new Vector3(x, y, z));
                    if (model != null && model.type == MapModel.Type.Chip)
                    {
                        if (!model.chipCell.isPicked)
                            return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 检查所有的终结点方块是否都被获取
    /// </summary>
    bool CheckAllEndPicked()
    {
        // End cells keep their picked state on chipCell, just as chips do.
        for (int x = 0; x < builderController.maxX; x++)
        {
            for (int y = 0; y < builderController.maxY; y++)
            {
                for (int z = 0; z < builderController.maxZ; z++)
                {
                    MapModel model = builderController.GetMapModel(new Vector3(x, y, z));
                    if (model != null && model.type == MapModel.Type.End)
                    {
                        if (!model.chipCell.isPicked)
                            return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 将背包中的积木数据保存到集合中
    /// </summary>
    List<string> SetCanUseBlocks(string _count)
    {
        List<string> res = new List<string>();
        // Expects a JSON array of counts whose positions match strArr by index. For example,
        // "[3,0,2,1,0,0]" yields move, rotate R and jump.
        var count = LitJson.JsonMapper.ToObject(_count);
        //基础块 移动 左转 右转 跳跃 重复 如果
        string[] strArr = new[] {
            "move",
            "rotate L",
            "rotate R",
            "jump",
            "repeat",
            "if"
        };
        for (int i = 0; i < count.Count; i++)
        {
            if ((int)count[i] > 0)
                res.Add(strArr[i]);
        }

        return res;
    }

    /// <summary>
    /// 当游戏成功时，以动画的形式更正小人的朝向 完成胜利动画
    /// </summary>
    void AfterPlaySuccess()
    {
        // Any exception from the animations is swallowed, so GoResult still goes on to the upload.
        try
        {
            foreach (MapModel character in builderController.characters)
            {
                character.characterCell.animator.Success();
            }
        }
        catch (Exception)
        {
        }
    }

    [SerializeField] AudioSource m_AudioSource;
    [SerializeField] AudioClip[] m_audioClips;
    public void PlayMusic()
    {
        if (SingletonTemplate<AudioManager>.Instance.IsMusicOn())
        {
            m_AudioSource.volume = 0.2f;
            //游戏中的音乐应该根据章节播放不同的音乐, 1，2，
            int section = int.Parse(GameConfig.currentLevel.Split('-')[0]);
            // The chapter number picks the clip index. A currentLevel of "2-5" parses to 2, so
            // m_audioClips[2] plays on loop at volume 0.2.
            m_AudioSource.clip = m_audioClips[section];
            m_AudioSource.loop = true;
            m_AudioSource.Play();
        }
    }
    /// <summary>
    /// Exists only during a tip replay. Restart and TipFinish destroy it.
    /// </summary>
    TipActionIcon tipActionIcon;
    public GameObject tipActionIconGameObject;
    public GameObject BuyTipsPrefab;
    
    int m_failCount = 0;
    /// <summary>
    /// tipsShowing blocks a second ShowTips while a replay is running.
    /// </summary>
    bool tipsShowing = false;
    bool tipsClosing = false;

}
