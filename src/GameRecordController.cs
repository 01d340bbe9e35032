/*
 * Counts how often each action, block and behavior type occurs and turns each count table into a
 * JSON object for the result upload.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;

public class GameRecordController : MonoBehaviour
{
    /// <summary>
    /// Each dictionary is created only by Clear, so Clear must run before any Record call.
    /// </summary>
    private Dictionary<ActionType, int> actions;
    private Dictionary<BlocklyType, int> blocklys;
    private Dictionary<BehaviorType, int> behaviors;


    public void ReocrdAction(ActionType type)
    {
        actions[type]++;
        UpdateTaskState();
    }


    public void RecordBlockly(BlocklyType type)
    {
        blocklys[type]++;
        UpdateTaskState();
    }


    public void RecordBehavior(BehaviorType type)
    {
        behaviors[type]++;
        UpdateTaskState();
    }

    private void UpdateTaskState()
    {
    }

    public JsonData GetActionsData()
    {
        return GetData(actions);
    }

    public JsonData GetBlocklysData()
    {
        return GetData(blocklys);
    }

    public JsonData GetBehaviorData()
    {
        return GetData(behaviors);
    }

    public void Clear()
    {
        actions = Reset<ActionType>();
        behaviors = Reset<BehaviorType>();
        blocklys = Reset<BlocklyType>();
    }

    /// <summary>
    /// Builds one field per key, named after the enum value. For example, two moves give
    /// {"move":2,"left":0,"right":0,"jump":0}.
    /// </summary>
    JsonData GetData<T>(Dictionary<T, int> dicts)
    {
        JsonData jsonData = new JsonData();
        foreach (var item in dicts)
        {
            jsonData[item.Key.ToString()] = item.Value;
        }
        return jsonData;
    }

    /// <summary>
    /// Starts every value of the enum at zero, so each Record call increments an existing key.
    /// </summary>
    Dictionary<T, int> Reset<T>()
    {
        var kvs = new Dictionary<T, int>();
        foreach (T action in Enum.GetValues(typeof(T)))
        {
            kvs.Add(action, 0);
        }
        return kvs;
    }

    public enum ActionType
    {
        move = 1, left = 2, right = 3, jump = 4
    }

    public enum BlocklyType
    {
        /// <summary>
        /// Values run from 1 for move to 6 for If.
        /// </summary>
        move = 1, left, right, jump, loop, If
    }


    public enum BehaviorType
    {
        red = 1, blue = 2, unactiveEnd = 3, transfer = 4
    }
}
