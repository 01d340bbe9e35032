/*
 * Saves the blocks of every target code panel as JSON and puts saved block lists back onto panels,
 * matching them by panel name. Start must run first, since it creates the containers and
 * CurCounts. LoadBlockData removes each entry from the list it is given as it applies it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BlockDataController: MonoBehaviour
{
   public bool Flag; 
   private List<List<BlocklyItem>> blocklyItemList;
   private List<BlockData> BlockDataList;

   [HideInInspector]
   public string[] CurCounts;
   
   bool m_hasLoad;

   private void Start()
   {
      blocklyItemList = new List<List<BlocklyItem>>();
      BlockDataList = new List<BlockData>();
      CurCounts=new string[3];
   }

   public string RecordBlockData(JsonData _behavior, JsonData _action, JsonData _blockly)
   {
      // The slots follow the order action, behavior, blockly, which is not the parameter order.
      CurCounts[0] = _action.ToJson();
      CurCounts[1] = _behavior.ToJson();
      CurCounts[2] = _blockly.ToJson();
      
      //得到json字符串之前，保证容器内为空，放在开始位置|| 放在这儿能确保只调用一次
      blocklyItemList.Clear();
      BlockDataList.Clear();

      var codePanel = WorkspaceManager.Instance.start_btn.targetPanels;
      // Adds one BlockData per target panel, in panel order, pairing the panel's name with its
      // block list so LoadBlockData can match it back.
      for (int i = 0; i < codePanel.Count; i++)
      {
         BlockData tBlockData = new BlockData();
         var blockList = codePanel[i].getBlocks();
         tBlockData.BlocklyList = blockList;
         tBlockData.parrentName = codePanel[i].panelName;
         BlockDataList.Add(tBlockData);
      }

      //保存格式改变，PlayerPrefs也要同时修改

      var blockDataJson = string.Empty;
      if (blocklyItemList.Count > 0)
      {
         blockDataJson = LitJson.JsonMapper.ToJson(blocklyItemList);
      }
      else if (BlockDataList.Count > 0)
      {
         blockDataJson = LitJson.JsonMapper.ToJson(BlockDataList);
      }
      
      // Returns an empty string when there are no target panels.
      return blockDataJson;
   }

   public void InitTaskPanel()
   {
      WorkspaceManager.Instance.TaskPanel.Init();
      WorkspaceManager.Instance.TaskPanel.UpdateMissionState();
   }
    

   public void LoadBlockData(List<BlockData>_bLists)
   {
      if (_bLists != null)
      {
         //测试目录名修改
         var lenIndex = 0;
         var codePanel = WorkspaceManager.Instance.start_btn.targetPanels;
         //此处注意，这是一个嵌套循环，当进入到子循环，会进行判断，找到对应目录表，如果循环结束还是没有找到，则把集合的
         //rList.Count,并把数据清除， lenIndex被清除后从0开始在此循环
         while (_bLists.Count > 0 && codePanel.Count > 0)
         {
            for (int j = 0; j < codePanel.Count; j++)
            {
               // The entry at lenIndex is compared with every panel. A match assigns its list,
               // removes the entry and restarts from entry 0. A miss on the last panel moves on to
               // the next entry. Example: with entries [A, X] and no panel named X, A is applied
               // and removed, then X misses and lenIndex becomes 1, which equals the remaining
               // count, so the warning fires and X stays in the list.
               if (_bLists[lenIndex].parrentName == codePanel[j].panelName)
               {
                  codePanel[j].blockList = _bLists[lenIndex].BlocklyList;
                  codePanel[j].RefreshDisplay(false, false,true);
 
                  
                  _bLists.RemoveAt(lenIndex);
                  lenIndex = 0;
                  break;
               }
               else if (j == codePanel.Count - 1)
               {
                  lenIndex++;
                  //每次lenindex加完超过rList时，都会进行判断，如果小于rList(数据库集合的数量)，则重开找。直到集合被清空。
                  if (lenIndex >= _bLists.Count)
                  {
                     Debug.LogWarning("数据有问题，找不到父类的codepanel ");
                     return;
                  }
               }
            }
         }
      }
   }
}

public class BlockData
{
   public string parrentName;
   public List<BlocklyItem> BlocklyList;
}
