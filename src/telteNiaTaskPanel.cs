/*
 * Shows up to three tasks for the current level and tracks their completion. Init loads the
 * level's tasks, fills the task texts and turns each condition string into a missionRule naming a
 * data source, a key, a target count and a comparison. CheckMissionComplete tests those rules
 * against JSON counts from BlockDataController and returns the ids of tasks newly met, which
 * UpdateMissionData then marks complete. UpdateMissionState recolours the texts from the complete
 * flags and toggles the panel, and OnToggleClick animates it between its open and closed heights.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class telteNiaTaskPanel : MonoBehaviour
{
    public Text[] taskTexts;
    public Image[] taskDeleteLines;
    public float closeTaskPanelHeight;
    public float openTaskPanelHeight;
    public Image arrowImage;
    public Color[] colors;
    public RectTransform rectTransform;

    /// <summary>
    /// True while the panel is open; each OnToggleClick flips it.
    /// </summary>
    private bool taskPanelState = false;
    
    private LevelTasksModel[] m_curtasks;//当前执行关卡信息
    public string[] TaskTitle;//当前显示关卡tiitle信息
    private missionRule[] m_curMrArr;//当前关卡任务判断规则

    /// <summary>
    /// While true, OnToggleClick does nothing. UpdateMissionState sets it for a level without
    /// tasks, and Init clears it again.
    /// </summary>
    private bool m_toggleFlag = false;

    /// <summary>
    /// 按任务数量对应的面板展开高度
    /// </summary>
    public float[] taskHeightArr;

    /// <summary>
    /// DataType indexes BlockDataController.CurCounts, and key selects a value in that JSON, with
    /// "-1" meaning the sum of all values. The resulting count is compared with Count according to
    /// conditionType.
    /// </summary>
    public class missionRule
    {
        public int DataType;//数据来源类型
        public string key;//数据来源数据key值
        public int Count;//数据来源当前值
        public int conditionType;//判断规则 0==, 1<=, 2>=
    }


    /// <summary>
    /// 为降低判断任务时同一帧因为循环判断task出现的误差，分离获取信息为通告工作中
    /// </summary>
    private List<LevelTasksModel> taskTitles;
    /// <summary>
    /// Returns the list built by the last CheckMissionComplete call, or null before the first one.
    /// </summary>
    public List<LevelTasksModel> GetShowTitiles()
    {
        return taskTitles;
    }
    /// <summary>
    /// 重置任务面板，根据关卡显示task数量
    /// </summary>
    public void Init()
    {
        // taskTexts needs at least three entries and colors at least one, since all three slots
        // are cleared and hidden before the level's tasks are shown.
        m_curtasks = SingletonTemplate<TaskManager>.Instance.GetLevelTasks(GameConfig.currentLevel);
        for(int i=0; i<3; i++)
        {
            taskTexts[i].text = string.Empty;
            taskTexts[i].color = colors[0];
            taskTexts[i].transform.parent.gameObject.SetActive(false);
        }
        // A null TaskTitle tells other code that the level has no tasks, and a null m_curMrArr
        // that there are no rules to check.
        if(m_curtasks == null || m_curtasks.Length == 0)
        {
            TaskTitle = null;
            m_curMrArr = null;
            return;
        }
        
  
        TaskTitle = new string[m_curtasks.Length];
        m_curMrArr = new missionRule[m_curtasks.Length];
        // A level with tasks can be folded open again after one without.
        m_toggleFlag = false;
        arrowImage.enabled = true;

        // Tasks beyond the number of text slots are left without a text and rule.
        for(int i = 0; i < taskTexts.Length; i++)
        {
            if(i >= m_curtasks.Length)
            {
                break;
            }

            missionRule tempMr = new missionRule();
            // The condition must be a two-character operator followed by an integer, e.g. "<=12"
            // gives comparison "<=" and Count 12. A string shorter than two characters, or a tail
            // that is not a number, throws.
            string comparison = m_curtasks[i].condition.Substring(0, 2);
            int targetCount = int.Parse(m_curtasks[i].condition.Substring(2));
            int param = m_curtasks[i].param;

            tempMr.Count = targetCount;
            // Task type 1 reads action counts (DataType 0), type 2 block counts (DataType 2) and
            // type 3 behaviour counts (DataType 1). An operator other than >=, <= or == leaves
            // conditionType at 0, the equality check.
            switch(m_curtasks[i].type)
            {
                case 1:
                    tempMr.DataType = 0;
                    switch(comparison)
                    {
                        case ">=":
                            tempMr.conditionType = 2;
                            break;
                        case "<=":
                            tempMr.conditionType = 1;
                            break;
                        case "==":
                            tempMr.conditionType = 0;
                            break;
                    }
                    // param 2 to 5 select the move, left, right and jump action keys.
                    switch(param)
                    {
                        case 1://第一项为总和
                            tempMr.key = "-1";//-1指总和
                            break;
                        case 2:
                            tempMr.key = GameRecordController.ActionType.move.ToString();
                            break;
                        case 3:
                            tempMr.key = GameRecordController.ActionType.left.ToString();
                            break;
                        case 4:
                            tempMr.key = GameRecordController.ActionType.right.ToString();
                            break;
                        case 5:
                            tempMr.key = GameRecordController.ActionType.jump.ToString();
                            break;
                    }
                    break;

                case 2:
                    tempMr.DataType = 2;
                    switch(comparison)
                    {
                        case ">=":
                            tempMr.conditionType = 2;
                            break;
                        case "<=":
                            tempMr.conditionType = 1;   
                        break;
                        case "==":
                        tempMr.conditionType = 0;
                        break;
                    }
                    // Block counts use the same keys as actions and add loop and If as params 6
                    // and 7.
                    switch(param)
                    {
                        case 1://第一项为总和
                            tempMr.key = "-1";//-1指总和
                            break;
                        case 2:
                            tempMr.key = GameRecordController.BlocklyType.move.ToString();
                            break;
                        case 3:
                            tempMr.key = GameRecordController.BlocklyType.left.ToString();
                            break;
                        case 4:
                            tempMr.key = GameRecordController.BlocklyType.right.ToString();
                            break;
                        case 5:
                            tempMr.key = GameRecordController.BlocklyType.jump.ToString();
                            break;
                        case 6:
                            tempMr.key = GameRecordController.BlocklyType.loop.ToString();
                            break;
                        case 7:
                            tempMr.key = GameRecordController.BlocklyType.If.ToString();
                            break;
                    }
                    break;

                case 3:
                    tempMr.DataType = 1;
                    switch(comparison)
                    {
                        case ">=":
                            tempMr.conditionType = 2;
                            break;
                        case "<=":
                            tempMr.conditionType = 1;   
                        break;
                        case "==":
                            tempMr.conditionType = 0;
                            break;
                    }
                    // Behaviour counts have no sum option; params 1 to 4 select red, blue,
                    // unactiveEnd and transfer.
                    switch(param)
                    {
                        case 1:
                            tempMr.key = GameRecordController.BehaviorType.red.ToString();
                            break;
                        case 2:
                            tempMr.key = GameRecordController.BehaviorType.blue.ToString();
                            break;
                        case 3:
                            tempMr.key = GameRecordController.BehaviorType.unactiveEnd.ToString();
                            break;
                        case 4:
                            tempMr.key = GameRecordController.BehaviorType.transfer.ToString();
                            break;
                    }
                    break;
            }

            taskTexts[i].transform.parent.gameObject.SetActive(true);
            // The description follows the selected language: the Chinese text when GameManager's
            // language is Chinese, the English text otherwise.
            TaskTitle[i] = SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? m_curtasks[i].descCH : m_curtasks[i].descEN;
            taskTexts[i].text = TaskTitle[i];
            m_curMrArr[i] = tempMr;
        }
        // The open height is picked by task count, e.g. two tasks use taskHeightArr[1], so
        // taskHeightArr needs an entry for every possible count.
        openTaskPanelHeight = taskHeightArr[m_curMrArr.Length - 1];
    }
    /// <summary>
    /// 切换任务面板展开/收起状态
    /// </summary>
    public void OnToggleClick()
    {
        // Blocked while m_toggleFlag is set, so a level with no tasks cannot be toggled.
        if(m_toggleFlag) return;
        taskPanelState = !taskPanelState;
        for(int i = 0;i < taskDeleteLines.Length;i++)
        {
            taskDeleteLines[i].enabled = taskPanelState;
        }
        // The height and the arrow rotation both animate over 0.2 seconds; the arrow turns to 180
        // degrees when open.
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x,taskPanelState ? openTaskPanelHeight : closeTaskPanelHeight),0.2f);
        arrowImage.transform.DOLocalRotate(new Vector3(0,0,taskPanelState ? 180 : 0),0.2f);
    }
    /// <summary>
    /// 检查task状态，若未全部完成则切换面板
    /// </summary>
    public void UpdateMissionState()
    {
        // With no rules, the toggle is locked and the arrow hidden.
        if(m_curMrArr == null) 
        {
            m_toggleFlag = true;
            arrowImage.enabled = false;
            return;
        } 
        int overCount = 0;
        for(int i = 0; i < m_curMrArr.Length; i++ )
        {
            // Colour and strike-through come only from the complete flags set by
            // UpdateMissionData, not from checking the rules again.
            if(m_curtasks[i].complete)
            {
                overCount++;
                taskTexts[i].color = colors[1];
                taskDeleteLines[i].gameObject.SetActive(true);
            }
            else
            {
                taskTexts[i].color = colors[0];
                taskDeleteLines[i].gameObject.SetActive(false);
            }
        }
        // The panel is toggled only while some task is unfinished, so a fully completed level
        // leaves it as it is.
        if(overCount!=m_curMrArr.Length)
        {
            OnToggleClick();
        }
    }
    /// <summary>
    /// 检测task状态，返回达成的任务
    /// </summary>
    public List<int> CheckMissionComplete()
    {
        List<int> tempArr = new List<int>();
        // taskTitles is rebuilt on every call. It ends up holding each task that was still
        // incomplete when checked, whether or not that task is met now.
        taskTitles = new List<LevelTasksModel>();
        if(m_curMrArr==null||m_curMrArr.Length ==0)
        {
            Debug.Log("没有任务");
            return tempArr;
        }
        for (int i = 0; i < m_curMrArr.Length; i++)
        {
            // Tasks already marked complete are skipped, so their ids are not returned again.
            if( m_curtasks[i].complete) continue;
                
            // The rule's DataType picks which JSON string in CurCounts is parsed for this task.
            JsonData jsonData =
                    JsonMapper.ToObject(WorkspaceManager.Instance.BlockDataController.CurCounts[m_curMrArr[i].DataType]);
            int currentCount = 0;//getValue
            if(m_curMrArr[i].key!="-1")
            {
                currentCount = (int)jsonData[m_curMrArr[i].key];
            }
            else
            {
                // The sum key adds every value in the JSON; e.g. counts of 3 move and 1 jump give
                // 4.
                for (int j = 0; j < jsonData.Count; j++)
                {
                    currentCount += (int) jsonData[j];
                }
            }
            taskTitles.Add(m_curtasks[i]);
            // A met task is struck through and recoloured at once, but it stays incomplete until
            // UpdateMissionData receives its id.
            switch (m_curMrArr[i].conditionType)
            {
                case 0:
                    if (currentCount == m_curMrArr[i].Count)
                    {
                        taskTexts[i].color = colors[1];
                        taskDeleteLines[i].gameObject.SetActive(true);
                        tempArr.Add(m_curtasks[i].task);
                    }
                    break;
                case 1:
                    if (currentCount <= m_curMrArr[i].Count)
                    {
                        taskTexts[i].color = colors[1];
                        taskDeleteLines[i].gameObject.SetActive(true);
                        tempArr.Add(m_curtasks[i].task);
                   }
                    break;
                case 2:
                    if (currentCount >= m_curMrArr[i].Count)
                    {
                        taskTexts[i].color = colors[1];
                        taskDeleteLines[i].gameObject.SetActive(true);
                        tempArr.Add(m_curtasks[i].task);
                    }
                    break;
            }
        }
        return tempArr;
    }
    /// <summary>
    /// 事实函数调用工作前暂存下来后置执行
    /// </summary>
    public void UpdateMissionData(List<int> _tempArr)
    {
        // Each returned id marks the first task carrying it as complete; ids that match no task
        // are ignored.
        if(_tempArr==null) return;
        for (int i = 0; i < _tempArr.Count; i++)
        {
            for (int j = 0; j < m_curtasks.Length; j++)
            {
                if(_tempArr[i] == m_curtasks[j].task)
                {
                    m_curtasks[j].complete = true;
                    break;
                }
            }
        }
        
    }

}
