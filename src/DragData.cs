/*
 * Static classes holding process-wide mutable values shared by any code: drag state, a color, a
 * panel name, an integer ID, a string array and a string list; reference fields start null.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public static class BlockDraggingData
{
    public static bool        isDragging;
    public static BlocklyItem DraggingBlock;


    public static Vector2 position;
}

public static class DraggingColor
{
    public static Color color;
}

public static class PanelDragData
{
    public static string CurrentPanelName;
}

public static class Highlight
{
    public static int hightBlockID;
}

public static class RepeatConfig
{
    public static string[] repeatTimes;
}

public static class IfConfig
{
    public static List<string> blockCheck;
}
