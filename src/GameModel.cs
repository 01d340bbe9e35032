using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One level as stored in Levels/&lt;S-L&gt;.json and written by the editor with JsonUtility. Only
/// fields are stored, so each cell's position and relation travel as positionString and
/// relationString ("(x, y, z)") and are turned back into vectors by LoadFromJson.
/// </summary>
[Serializable]
public class GameModel
{
    //关卡名
    public string name;

    //方块与事件
    public List<MapModel> blocks = new List<MapModel>();

    //角色
    public List<MapModel> characters = new List<MapModel>();

    public string skybox;

    /// <summary>
    /// Block kinds offered in the toolbox: "move", "rotate L", "rotate R", "jump", "if", "repeat".
    /// </summary>
    public List<string> canUseBlocks = new List<string>();

    /// <summary>
    /// Choices of the repeat block's count, e.g. "2" to "12".
    /// </summary>
    public string[] repeatTimes;

    /// <summary>
    /// Colours the if block can test, "Red" and/or "Blue".
    /// </summary>
    public List<string> blockCheck = new List<string>();

    /// <summary>
    /// The hint's solution, a JSON list of BlockData; empty when the level has no hint.
    /// </summary>
    public string blockyData;

    /// <summary>
    /// Missing lists come back empty. A cell without relationString keeps the unset relation
    /// (-1,-1,-1).
    /// </summary>
    public static GameModel LoadFromJson(string json)
    {
        GameModel gameModel = JsonUtility.FromJson<GameModel>(json);
        if (gameModel.blocks == null)
        {
            gameModel.blocks = new List<MapModel>();
        }
        if (gameModel.characters == null)
        {
            gameModel.characters = new List<MapModel>();
        }
        if (gameModel.canUseBlocks == null)
        {
            gameModel.canUseBlocks = new List<string>();
        }
        if (gameModel.blockCheck == null)
        {
            gameModel.blockCheck = new List<string>();
        }

        foreach (MapModel model in gameModel.blocks)
        {
            RestoreVectors(model);
        }
        foreach (MapModel model in gameModel.characters)
        {
            RestoreVectors(model);
        }
        return gameModel;
    }

    static void RestoreVectors(MapModel model)
    {
        if (!string.IsNullOrEmpty(model.positionString))
        {
            model.position = ParseVector3(model.positionString);
        }
        if (!string.IsNullOrEmpty(model.relationString))
        {
            model.relation = ParseVector3(model.relationString);
        }
    }

    /// <summary>
    /// Reads the form Vector3.ToString writes, e.g. "(1.0, 0.0, 2.0)".
    /// </summary>
    static Vector3 ParseVector3(string text)
    {
        string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
        return new Vector3(float.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                           float.Parse(parts[1].Trim(), CultureInfo.InvariantCulture),
                           float.Parse(parts[2].Trim(), CultureInfo.InvariantCulture));
    }
}
