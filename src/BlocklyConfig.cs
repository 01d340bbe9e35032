/*
 * Builds toolbox entries from block type names: finds the ToolboxPanel object by name, appends one
 * BlocklyItem per type with fixed default settings, then refreshes the display.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

public class BlocklyConfig : MonoBehaviour
{
    
    ToolboxPanel toolbox;
    
    //生成积木块
    public void ReadBlocks(List<string> blockTypess)
    {
        toolbox = GameObject.Find("ToolboxPanel").GetComponent<ToolboxPanel>();
        for (int i = 0; i < blockTypess.Count; i++)
        {
            var blockItem = new BlocklyItem(blockTypess[i],0,"default",0);
            toolbox.blockList.Add(blockItem);
        }
        toolbox.RefreshDisplay();
    }

}
