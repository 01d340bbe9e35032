/*
 * Resets a level run: restarts the game, puts the highlight back on block 1, broadcasts the ready
 * state, shows the buttons and refreshes the block count. It can also wipe all placed blocks.
 */
using UnityEngine;
using System.Collections.Generic;
public class ResetBtn : MonoBehaviour
{
    public start_btn StartBtn;

    //reset button click event
    public void ResetBtnClick(bool clearBlock = true)
    {
        WorkspaceManager.Instance.GameController.Restart();
        Highlight.hightBlockID = 1;
        start_btn.OnHightLightChange(Highlight.hightBlockID);
        start_btn.OnRunStateChange(RunStateType.isReady);
        WorkspaceManager.Instance.ButtonPanel.OnButtonDisplay(true);
        // Clearing runs before updateDisplay so the shown count reflects the emptied panels.
        if (clearBlock)
        {
            ClearBlock();
        }
        WorkspaceManager.Instance.BlockUsed.updateDisplay();
    }


    /// <summary>
    /// Empties the CodePanel's list and destroys its children. It then cuts the target panels down
    /// to the first one, so blocksAmount counts only that emptied panel.
    /// </summary>
    public void ClearBlock()
    {
        CodePanel codePanel = WorkspaceManager.Instance.MainPanelContainer.transform.GetComponentInChildren<CodePanel>();
        Debug.Log(codePanel.name);
        codePanel.blockList = new List<BlocklyItem>();

        for (int i = 0; i < codePanel.transform.childCount; i++)
        {
            GameObject obj = codePanel.transform.GetChild(i).gameObject;
            // Destroy takes effect at the end of the frame, so deactivating hides the block at
            // once.
            obj.SetActive(false);
            Destroy(obj);
            obj = null;
        }

        codePanel.ClickResetAll();
        StartBtn.RemoveAllTargetPanels();
    }

}
