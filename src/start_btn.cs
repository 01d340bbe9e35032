/*
 * Drives a program run. StartBtnClick turns the blocks of each target CodePanel into a
 * BlockProgram, records their types, and steps an Interpreter against the GameController until it
 * ends or the state leaves isRunning. State and highlight changes travel through the static
 * OnRunStateChange and OnHightLightChange delegates. Depending on state, the same button can reset
 * after a failure, stop a run or end a tip. DisplayTips runs a supplied block list the same way
 * without recording.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using BlockInterpreter;
using UnityEngine.UI;

public class start_btn : MonoBehaviour
{

    public Sprite StartIcon;
    public Sprite StopIcon;
    public Sprite resetIcon;

    [SerializeField]
    private Image m_startBtnIcon;
    /// <summary>
    /// Used by position: element 0 holds the ResetBtn and elements 2 and 3 are toggled by run
    /// state, so at least four entries are needed.
    /// </summary>
    public Button[] m_buttonArr;

    public ResetBtn resetBtn;
    /// <summary>
    /// Copy of the last broadcast state, which the Run loop and CheckState read.
    /// </summary>
    private RunStateType RunStateType = RunStateType.isReady;
    private Task<int> runningTask;

    public delegate void OnRunStateChangeEvent(RunStateType _runStateType);

    /// <summary>
    /// Static and shared; calling it with no subscriber throws, so callers rely on Awake having
    /// subscribed.
    /// </summary>
    public static OnRunStateChangeEvent OnRunStateChange;

    public delegate void OnHightLightChangeEvent(int _hightLID);

    public static OnHightLightChangeEvent OnHightLightChange;

    private GameRecordController m_gameRecordController;
    private ToolboxContainer m_toolboxContainer;
    private MainPanelContainer m_mainPanelContainer;
    public static bool IsCanDrag;
    /// <summary>
    /// Panels whose blocks make up the program; the first one is kept by RemoveAllTargetPanels and
    /// used for highlight setup.
    /// </summary>
    public List<CodePanel> targetPanels;

    void Awake()
    {
        // Subscribing in Awake lets state changes reach this button before any Start runs;
        // OnDestroy removes the subscription so the static delegate keeps no destroyed instance.
        OnRunStateChange += UpdateRunStateChange;
    }

    void Start()
    {
        resetBtn = m_buttonArr[0].GetComponent<ResetBtn>();
        m_gameRecordController = WorkspaceManager.Instance.GameRecordController;
        m_toolboxContainer = WorkspaceManager.Instance.ToolboxContainer;
        m_mainPanelContainer = WorkspaceManager.Instance.MainPanelContainer;
        IsCanDrag = true;
    }

    void OnDestroy()
    {
        OnRunStateChange -= UpdateRunStateChange;
    }

    /// <summary>
    /// success leaves the buttons as GameSuccess disabled them. isReady, and every state not
    /// listed, re-enables buttons 2 and 3 and restores the start icon.
    /// </summary>
    void UpdateRunStateChange(RunStateType _runStateType)
    {
        RunStateType = _runStateType;
        switch (_runStateType)
        {
            case RunStateType.reset:
                m_startBtnIcon.sprite = resetIcon;
                break;
            case RunStateType.isRunning:
                m_startBtnIcon.sprite = StopIcon;
                break;
            case RunStateType.success:
                break;
            default:
                m_buttonArr[2].interactable = true;
                m_buttonArr[3].interactable = true;
                m_startBtnIcon.sprite = StartIcon;
                break;
        }
    }

    public void AddTargetPanel(CodePanel panel)
    {
        targetPanels.Add(panel);
    }

    public void RemoveTargetPanel(CodePanel panel)
    {
        targetPanels.Remove(panel);
    }

    public void RemoveAllTargetPanels()
    {
        // Keeps only the first panel, so the list must not be empty here.
        CodePanel panel = targetPanels[0];
        targetPanels = new List<CodePanel>();
        targetPanels.Add(panel);
    }

    public void ResetPanelDragState()
    {
        for (int i = 0; i < targetPanels.Count; i++)
        {
            targetPanels[i].draggingInCurrentPanel = false;
        }
    }

    /// <summary>
    /// GameFinish first broadcasts isReady, which re-enables buttons 2 and 3. The loop then
    /// disables every button, and the success state leaves them that way.
    /// </summary>
    public void GameSuccess()
    {
        GameFinish();
        for (int i = 0; i < m_buttonArr.Length; i++)
        {
            m_buttonArr[i].interactable = false;
        }
        OnRunStateChange(RunStateType.success);
    }

    public void GameFailure()
    {
        GameFinish();
        OnRunStateChange(RunStateType.reset);
    }

    /// <summary>
    /// Common ending: ready state, highlight back on block 1, and both containers shown again.
    /// </summary>
    void GameFinish()
    {
        OnRunStateChange(RunStateType.isReady);
        Highlight.hightBlockID = 1;
        OnHightLightChange(Highlight.hightBlockID);
        m_toolboxContainer.showPanel();
        m_mainPanelContainer.showPanel();
    }

    //block amount in the choose area
    public int blocksAmount()
    {
        // Sums blockList counts over all target panels; for example, panels with 3 and 2 blocks
        // give 5.
        int count = 0;
        for (int k = 0; k < targetPanels.Count; k++)
        {
            count += targetPanels[k].blockList.Count;
        }

        return count;
    }

    public void resetStage()
    {
        if (resetBtn)
        {
            resetBtn.ResetBtnClick(false);
        }
    }

    /// <summary>
    /// True when the current state equals _state or is success; for example, in success
    /// CheckState(isRunning) returns true.
    /// </summary>
    public bool CheckState(RunStateType _state)
    {
        if (this.RunStateType != _state && this.RunStateType != RunStateType.success)
        {
            return false;
        }
        return true;
    }

    public async void StartBtnClick()
    {
        if (Input.touches.Length > 1)
        {
            return;
        }
        // After a failure the button acts as reset: it disables buttons 2 and 3, and
        // ResetBtnClick's ready broadcast enables them again.
        if (RunStateType == RunStateType.reset)
        {
            m_buttonArr[2].interactable = false;
            m_buttonArr[3].interactable = false;
            resetStage();
            return;
        }

        if (WorkspaceManager.Instance.GameController.config.gameState == GameConfig.GameState.Tip)
        {
            WorkspaceManager.Instance.GameController.TipFinish();
            return;
        }

        if (blocksAmount() == 0)
        {
            AlertViewManagerExtension.SetCanvas(AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(59), "Canvas"), "BlocklyRootCanvas");
            return;
        }
        // A click while running acts as stop: the reset broadcasts isReady, which ends Run's loop.
        if (RunStateType == RunStateType.isRunning)
        {
            resetStage();
            return;
        }

        // Any other state is reset first, and the run is built one second later.
        if (RunStateType != RunStateType.isReady)
        {
            resetStage();
            await Task.Delay(1000);
        }

        BlockProgram program = new BlockProgram();

        // Cleared so the record holds only this run's block types.
        WorkspaceManager.Instance.GameRecordController.Clear();
        for (int i = 0; i < targetPanels.Count; i++)
        {
            List<BlockInterpreter.Block> blockArr = new List<BlockInterpreter.Block>();
            CodePanel codePanel = targetPanels[i];
            List<BlocklyItem> itemList = codePanel.getBlocks();
            for (int j = 0; j < itemList.Count; j++)
            {
                BlocklyItem item = itemList[j];
                BlockInterpreter.Block block;
                // Blocks are sorted by name prefix in the order repeat, rotate, if, move; any
                // other name is recorded as jump and built like move.
                if (item.blockName.StartsWith("repeat"))
                {
                    m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.loop);
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, item.parameters);
                }
                else if (item.blockName.StartsWith("rotate"))
                {
                    int rotate = 0;
                    // Only the exact name "rotate R" gives direction 2; every other rotate name
                    // gives 1.
                    if (item.blockName == "rotate R")
                    {
                        m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.right);
                        rotate = 2;
                    }
                    else
                    {
                        m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.left);
                        rotate = 1;
                    }
                    block = new BlockInterpreter.Block("rotate", item.blockID, 0, rotate);
                }
                else if (item.blockName.StartsWith("if"))
                {
                    m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.If);
                    block = new BlockInterpreter.Block("iftrue", item.blockID, item.blockName, "if_stand_in", 0, item.parameters);
                }
                else if (item.blockName.StartsWith("move"))
                {
                    m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.move);
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, 0, item.parameters);
                }
                else
                {
                    m_gameRecordController.RecordBlockly(GameRecordController.BlocklyType.jump);
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, 0, item.parameters);
                }

                blockArr.Add(block);
            }

            program.Add(codePanel.panelName, blockArr.ToArray());
        }
        // Order of setup: highlight position, drag lock, game start, then an interpreter bound to
        // the same GameController.
        targetPanels[0].InitHL_GPSPos();
        IsCanDrag = false;
        WorkspaceManager.Instance.GameController.StartGame();
        Interpreter interpreter = new BlockInterpreter.Interpreter(program, WorkspaceManager.Instance.GameController);
        runningTask = Run(interpreter);
        var awaiter = runningTask.GetAwaiter();

        // Runs when Run completes. It allows dragging again and resizes the first panel, and
        // GetResult rethrows any exception from Run.
        awaiter.OnCompleted(() =>
        {
            IsCanDrag = true;
            targetPanels[0].ResetSize();
            awaiter.GetResult();
            // If the state is still isRunning, the program ran out of steps and the GameController
            // decides the outcome. A success has already ended the game, and any other state goes
            // through GameFinish.
            if (RunStateType == RunStateType.isRunning)
            {
                WorkspaceManager.Instance.GameController.Finish();
            }
            else if (RunStateType != RunStateType.success)
            {
                GameFinish();
            }
        });
        m_toolboxContainer.hidePanel(1);
        m_mainPanelContainer.hidePanel(1);
    }

    /// <summary>
    /// Builds the program with the same translation as StartBtnClick from named block lists. It
    /// skips the state checks, block recording, drag lock and highlight setup.
    /// </summary>
    public void DisplayTips(List<BlockData> _tempList)
    {
        WorkspaceManager.Instance.GameRecordController.Clear();
        BlockProgram program = new BlockProgram();
        for (int i = 0; i < _tempList.Count; i++)
        {
            List<BlockInterpreter.Block> blockArr = new List<BlockInterpreter.Block>();
            string name = _tempList[i].parrentName;
            List<BlocklyItem> itemList = _tempList[i].BlocklyList;
            for (int j = 0; j < itemList.Count; j++)
            {
                BlocklyItem item = itemList[j];
                BlockInterpreter.Block block;
                if (item.blockName.StartsWith("repeat"))
                {
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, item.parameters);
                }
                else if (item.blockName.StartsWith("rotate"))
                {
                    int rotate = 0;
                    if (item.blockName == "rotate R")
                    {
                        rotate = 2;
                    }
                    else
                    {
                        rotate = 1;
                    }
                    block = new BlockInterpreter.Block("rotate", item.blockID, 0, rotate);
                }
                else if (item.blockName.StartsWith("if"))
                {
                    block = new BlockInterpreter.Block("iftrue", item.blockID, item.blockName, "if_stand_in", 0, item.parameters);
                }
                else if (item.blockName.StartsWith("move"))
                {
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, 0, item.parameters);
                }
                else
                {
                    block = new BlockInterpreter.Block(item.blockName, item.blockID, 0, item.parameters);
                }
                blockArr.Add(block);
            }
            program.Add(name, blockArr.ToArray());
        }

        WorkspaceManager.Instance.GameController.StartGame();
        Interpreter interpreter = new BlockInterpreter.Interpreter(program, WorkspaceManager.Instance.GameController);
        runningTask = Run(interpreter);
        var awaiter = runningTask.GetAwaiter();

        awaiter.OnCompleted(() =>
        {
            awaiter.GetResult();
            // A normal finish puts the game into Tip state, so the next start click ends the tip
            // through TipFinish.
            if (RunStateType == RunStateType.isRunning)
            {
                WorkspaceManager.Instance.GameController.config.gameState = GameConfig.GameState.Tip;
                WorkspaceManager.Instance.GameController.TFinish();
            }
            else if (RunStateType != RunStateType.success)
            {
                GameFinish();
            }
        });

        m_toolboxContainer.hidePanel(1);
        m_mainPanelContainer.hidePanel(1);
    }



    /// <summary>
    /// Broadcasts isRunning, then highlights the next block, if any, before each step and awaits
    /// RunStep until it returns false or another state is broadcast. count starts at 1 and rises
    /// once per step, so three steps return 4.
    /// </summary>
    async Task<int> Run(Interpreter interpreter)
    {
        OnRunStateChange(RunStateType.isRunning);
        int count = 1;
        bool hasNext = true;
        while (RunStateType == RunStateType.isRunning && hasNext)
        {
            Block block = interpreter.NextBlock;
            if (block != null)
            {
                Highlight.hightBlockID = block.Id;
                OnHightLightChange(block.Id);
            }
            hasNext = await interpreter.RunStep();
            count++;
        }
        return count;
    }
}
