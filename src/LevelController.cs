using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡设置 of the map editor, on the same object as EditorController: the level's file name and
/// the blocks a player may use. Each block toggle is named after its block kind ("move",
/// "rotate L", "rotate R", "jump", "if", "repeat").
/// </summary>
public class LevelController : MonoBehaviour
{
    /// <summary>
    /// The level is saved as Levels/&lt;filename&gt;.json, and this is also its name.
    /// </summary>
    public InputField filename;

    /// <summary>
    /// Panel shown only when editing official levels.
    /// </summary>
    public GameObject OfficialMode;

    /// <summary>
    /// 可用积木
    /// </summary>
    public Toggle[] blockToggles;

    /// <summary>
    /// Every block kind, offered when no toggles are set up.
    /// </summary>
    private static readonly List<string> allBlocks = new List<string>() { "move", "rotate L", "rotate R", "jump", "if", "repeat" };

    /// <summary>
    /// Shows a loaded level's name and its usable blocks. A level without a block list turns
    /// every toggle on.
    /// </summary>
    public void Load(GameModel model)
    {
        if (model == null)
        {
            return;
        }
        if (filename != null)
        {
            filename.text = model.name;
        }
        if (blockToggles == null)
        {
            return;
        }
        foreach (Toggle toggle in blockToggles)
        {
            toggle.isOn = model.canUseBlocks == null || model.canUseBlocks.Count == 0 || model.canUseBlocks.Contains(toggle.name);
        }
    }

    /// <summary>
    /// The kinds whose toggles are on, in toggle order.
    /// </summary>
    public List<string> GetCanUseBlocks()
    {
        if (blockToggles == null || blockToggles.Length == 0)
        {
            return new List<string>(allBlocks);
        }
        List<string> result = new List<string>();
        foreach (Toggle toggle in blockToggles)
        {
            if (toggle.isOn)
            {
                result.Add(toggle.name);
            }
        }
        return result;
    }

    public string GetLevelName()
    {
        return filename.text;
    }
}
