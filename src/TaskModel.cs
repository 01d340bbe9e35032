/*
 * Loads per-level task lists from Config/task.json into TaskModel records and looks them up by
 * level name. LoadData must finish before GetLevelTasks is called, because tasks stays null until
 * the JSON callback runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LitJson;
using UnityEngine.Events;
using telteNia;

/// <summary>
/// 任务模型
/// </summary>
[Serializable]
public class LevelTasksModel
{
    public int task;
    public int type;
    public int param;
    public string condition;
    public bool complete;
    public string descCH;
    public string descEN;
}

/// <summary>
/// 关卡数据模型
/// </summary>
[Serializable]
public class TaskModel
{
    /// <summary>
    /// 关卡名
    /// </summary>
    public string level;

    /// <summary>
    /// 关卡的任务
    /// </summary>
    public LevelTasksModel[] tasks;
}

public class TaskManager : SingletonTemplate<TaskManager>
{
    public TaskModel[] tasks = null;

    /// <summary>
    /// 加载关卡数据
    /// </summary>
    public IEnumerator LoadData(JsonData _data = null)
    {
        // The loaded text is parsed as a JSON array of TaskModel entries, which replaces any
        // earlier array.
        yield return StartCoroutine(Helper.LoadFile("Config/task.json", delegate (String json) {
            tasks = JsonHelper.getJsonArray<TaskModel>(json);
        }));
    }
    
    /// <summary>
    /// 获取关卡的信息
    /// </summary>
    /// <param name="level">关卡名</param>
    public LevelTasksModel[] GetLevelTasks(string level)
    {
        // Returns the tasks of the first level whose name matches exactly, or null if none
        // matches.
        for (int i = 0; i < tasks.Length; i++)
        {
            if (tasks[i].level == level)
            {
                return tasks[i].tasks;
            }
        }
        return null;
    }
}
