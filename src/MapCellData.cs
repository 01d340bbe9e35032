using System;

/// <summary>
/// 关卡cell的mData: one level of a chapter in Config/map.json ("level":[{levelId, state}]).
/// SectionManager fills tasks from TaskManager and raises state as the player progresses.
/// </summary>
[Serializable]
public class MapCellData
{
    /// <summary>
    /// "section-level", both counted from 1, e.g. "1-2".
    /// </summary>
    public string levelId;

    /// <summary>
    /// 1 locked, 2 opened, 3 played (has a record).
    /// </summary>
    public int state;

    /// <summary>
    /// The level's tasks from task.json; null when the level has none. Each completed task is one
    /// star.
    /// </summary>
    public LevelTasksModel[] tasks;
}
