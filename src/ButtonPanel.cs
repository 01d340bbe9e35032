/*
 * Runs the level screen's button row. On start it labels the current level and prepares the
 * character animation. OnButtonDisplay switches between the button view and the scroll selector,
 * and the click handlers change the shared game speed or ask the GameController for tips.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPanel : MonoBehaviour
{
    public Image[] m_ButtonArr;
    public GameObject[] m_bg;
    public GameObject ScrollSelect;

    public Text m_levelLabel;
    public Text levelText;

    void Start()
    {
        m_levelLabel.text = SingletonTemplate<LanguageManager>.Instance.Get(31) + " " + GameConfig.currentLevel;
        FindObjectOfType<BoxCharacterAnimator>().InitAnimationData();
    }

    /// <summary>
    /// Hiding (false) also shows the toolbox and main panel again, and starts the guide only in the
    /// Normal game state.
    /// </summary>
    public void OnButtonDisplay(bool isShow = false)
    {
        if (isShow == false)
        {
            WorkspaceManager.Instance.ToolboxContainer.showPanel();
            WorkspaceManager.Instance.MainPanelContainer.showPanel();
            if (WorkspaceManager.Instance.GameController.config.gameState == GameConfig.GameState.Normal)
            {
                WorkspaceManager.Instance.GameController.config.InitGuide();
            }
        }
        for (int i = 0; i < m_ButtonArr.Length; i++)
        {
            // A null entry ends the method, so the later buttons, the backgrounds and ScrollSelect
            // stay as they were.
            if (m_ButtonArr[i] == null)
            {
                return;
            }
            m_ButtonArr[i].enabled = isShow;
        }
        for (int i = 0; i < m_bg.Length; i++)
        {
            m_bg[i].SetActive(isShow);
        }
        ScrollSelect.SetActive(!isShow);
    }

    public void LoadLevel()
    {
        Debug.Log("todo");
    }

    /// <summary>
    /// Flips the static speed between 1 and 2; any value other than 1 goes back to 1.
    /// </summary>
    public void OnSpeedClick()
    {
        if (GameController.gameSpeed == 1)
        {
            GameController.gameSpeed = 2;
        }
        else
        {
            GameController.gameSpeed = 1;
        }
    }

    public void OnTipsClick()
    {
        WorkspaceManager.Instance.GameController.ShowTips();
    }
}
