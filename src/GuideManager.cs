/*
 * Runs the step-by-step guide: it holds a list of GuideConfig steps and an index into that list.
 * Each step is shown by activating the matching text, picture, highlight, touch, drag or
 * button-click items. The guide advances when the background, an item, a guided button or
 * GuideDetect calls guideClick. Separate step lists for failure cases can be loaded and swapped
 * in. SetGuideConfig makes the fifth start-button control non-interactable, and in level 1-1
 * button-click steps disable the toolbox blocks; both are restored once the index runs past the
 * last step.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuideManager : MonoBehaviour
{
    [SerializeField]
    private Button m_backgroundBtn;
    [SerializeField]
    private Image m_backgroundImage;
    private List<GuideConfig> guideConfig;
    private List<GuideConfig> guidefail1;
    private List<GuideConfig> guidefail5;
    private int currentStep;
    /// <summary>
    /// Maps a block count in the first target panel to a step index: CheckGuide uses curStep 0, 1
    /// or 2 to pick step 1, 4 or 5, so the count must stay below 3.
    /// </summary>
    private int[] steps = { 1, 4, 5 };
    public GuideTextitem guideText;
    public GuidePictureItem guidePic;
    public GuideHighlightItem guideHighlight;
    public GuideTouchItem guideTouch;
    public GuideDragItem guideDrag;

    /// <summary>
    /// Children of the panel other than the background button and ButtonPanel; guideClick hides all
    /// of them between steps.
    /// </summary>
    private Transform[] m_childArr;

    void Start()
    {
        // The array is sized for exactly two skipped children, and skipping is by name, so the
        // hierarchy must contain both the background button and ButtonPanel.
        m_childArr = new Transform[transform.childCount - 2];
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == m_backgroundBtn.name)
            {
                continue;
            }
            if (child.name == "ButtonPanel")
            {
                continue;
            }
            m_childArr[index] = child;
            index++;
        }

        m_backgroundBtn.onClick.AddListener(OnBackGroundClick);
    }

    public void SetGuideConfig(List<GuideConfig> config)
    {
        // A guide already in progress (a non-zero step index) ignores new configs; ResetData sets
        // the index back to 0 so a new guide can start.
        if (currentStep != 0)
        {
            return;
        }
        BlockingPanel.isBlocking = false;
        currentStep = 0;
        guideConfig = config;
        // The first step is shown before the workspace is locked, so config must hold at least one
        // step.
        showGuide(guideConfig[0]);
        //锁定工作区
        WorkspaceManager.Instance.start_btn.m_buttonArr[4].interactable = false;

        // Outside level 1-1, dragging the picture's background pages through steps via ChangePage;
        // in 1-1 the workspace blocks are cleared instead.
        if (GameConfig.currentLevel != "1-1")
        {
            guidePic.Dragbackground.gameObject.SetActive(true);
            guidePic.Dragbackground.OnDragEnd = ChangePage;
        }
        else
        {
            WorkspaceManager.Instance.start_btn.m_buttonArr[0].GetComponent<ResetBtn>().ClearBlock();
        }
    }

    /// <summary>
    /// Type 1 fills guidefail1 and any other type fills guidefail5, while SetGuideFail reacts only
    /// to 1 and 5, so a list loaded under any other type is used as the type-5 list.
    /// </summary>
    public void LoadGuideFail(int _type, List<GuideConfig> config)
    {
        if (_type == 1)
        {
            guidefail1 = config;
        }
        else
        {
            guidefail5 = config;
        }
    }
    public void SetGuideFail(int _type)
    {
        if (_type == 1)
        {
            // Swapping in a failure list restarts at its first step without SetGuideConfig's
            // workspace lock; the list must already be loaded and non-empty.
            guideConfig = guidefail1;
            currentStep = 0;
            Debug.Log(guideConfig.Count);
            showGuide(guideConfig[0]);
        }
        else if (_type == 5)
        {
            guideConfig = guidefail5;
            currentStep = 0;
            Debug.Log(guideConfig.Count);
            showGuide(guideConfig[0]);
        }
    }


    /// <summary>
    /// GuideBaseItem ignores clicks while this returns false for the current step.
    /// </summary>
    public bool CheckCanClick()
    {
        return guideConfig[currentStep].IsCanNext;
    }

    public void showGuide(GuideConfig guide)
    {
        gameObject.SetActive(true);
        // The background image is enabled for steps that a click may advance; it reads the current
        // index rather than the guide argument, and every caller here passes that same entry.
        m_backgroundImage.enabled = guideConfig[currentStep].IsCanNext;
        // Text takes precedence over a picture, so at most one of the two is shown, in the
        // selected language; an empty string means none.
        if (GameManager.Instance.SelectLanguage == GameManager.Language.Chinese)
        {
            //文字类型
            if (guide.Text.Length != 0)
            {
                guideText.show(guide.Text);
            }
            //图片类型
            else if (guide.BlockImage.Length != 0)
            {
                guidePic.show(guide.BlockImage);
            }
        }
        else
        {
            //文字类型
            if (guide.TextEN.Length != 0)
            {
                guideText.show(guide.TextEN);
            }
            //图片类型
            else if (guide.BlockImageEN.Length != 0)
            {
                guidePic.show(guide.BlockImageEN);
            }
        }



        //高亮类型
        if (guide.HighlightBlock.Length != 0)
        {
            guideHighlight.show(guide.HighlightBlock, true);
        }
        //高亮类型
        if (guide.HighlightUI.Length != 0)
        {
            guideHighlight.show(guide.HighlightUI, false);
        }

        //按下类型
        if (guide.TouchBlock.Length != 0)
        {
            // Touch and drag steps turn blocking on so that clicks cannot skip them;
            // GuideDetect.handleTouch and CheckGuide turn it off again.
            BlockingPanel.isBlocking = true;
            guideTouch.show(guide.TouchBlock);
        }

        //拖拽类型
        if (guide.DragBlock.Length != 0)
        {
            BlockingPanel.isBlocking = true;
            guideDrag.show(guide.DragBlock, false);
        }

        if (guide.DragRemove.Length != 0)
        {
            BlockingPanel.isBlocking = true;
            guideDrag.show(guide.DragRemove, true);
        }

        //点击UI指引
        if (guide.ClickButton.Length != 0)
        {
            CanActiveBlocks(false);
            CheckButtonClick(guide.ClickButton);
        }

        //遮盖UI
        if (guide.MaskObj != null && guide.MaskObj.Length > 0)
        {
            HideButtonClick(guide.MaskObj);
        }
    }

    ToolboxItem[] m_blocks;
    /// <summary>
    /// 点击指引的时候 是否可以点击积木
    /// </summary>
    /// <param name="_flag"></param>
    private void CanActiveBlocks(bool _flag)
    {
        if (GameConfig.currentLevel != "1-1")
        {
            return;
        }
        // The coroutine runs on WorkspaceManager so that it still starts when CloseGuidePanel
        // deactivates this panel straight afterwards.
        WorkspaceManager.Instance.StartCoroutine(afterGet(_flag));
    }

    IEnumerator afterGet(bool _flag)
    {
        // Waiting one frame lets toolbox items created in this frame be found; both the button and
        // the ToolboxItem component are toggled.
        yield return null;
        m_blocks = FindObjectsOfType<ToolboxItem>();
        for (int i = 0; i < m_blocks.Length; i++)
        {
            m_blocks[i].blockButton.enabled = _flag;
            m_blocks[i].enabled = _flag;
        }
    }

    /// <summary>
    /// 选中Button 并添加监听
    /// </summary>
    /// <param name="_buttonName">按钮名称</param>
    private void CheckButtonClick(string _buttonName)
    {
        guideHighlight.FingerImage.SetActive(true);

        // The name is kept so that OnButtonClick can find the same button and remove its listener
        // after one click.
        m_ButtonName = _buttonName;

        Button btn = GameObject.Find(m_ButtonName).GetComponent<Button>();
        btn.onClick.AddListener(OnButtonClick);

        // Making the button interactable here can undo a mask set by an earlier step.
        btn.interactable = true;
    }

    /// <summary>
    /// 按钮点击回调函数
    /// </summary>
    private void OnButtonClick()
    {
        guideHighlight.FingerImage.SetActive(false);

        string buttonName = GameObject.Find(m_ButtonName).name;
        Button swith_btn = GameObject.Find(buttonName).GetComponent<Button>();
        swith_btn.onClick.RemoveListener(OnButtonClick);
        // Because the listener is removed first, later clicks on this button no longer advance the
        // guide.
        guideClick();
    }

    /// <summary>
    /// Block count of the first target panel recorded at the last touch or drag check.
    /// </summary>
    public int curStep;

    /// <summary>
    /// 检测积木是否生成到工作区上，没有则将指引重置到点击的步骤，反之进入下一步
    /// </summary>
    public void CheckGuide(int _step)
    {
        // If the count has not changed, the index jumps to the step after steps[curStep] and that
        // icon is shown, with no guideClick. Otherwise curStep takes the new count. With a
        // negative _step, the index is set to steps[count] and guideClick adds one; e.g. a count
        // of 1 gives 4, then step 5. With any other _step, the guide target is reset, blocking is
        // cleared and the next icon is hidden before moving on one step.
        if (curStep == WorkspaceManager.Instance.start_btn.targetPanels[0].blockList.Count)
        {
			guideDrag.m_step=curStep;
            currentStep = steps[curStep] + 1;
			guideDrag.ShowButtonIcon[curStep].SetActive(true);
            return;
        }
        else
        {
            curStep = WorkspaceManager.Instance.start_btn.targetPanels[0].blockList.Count;
            if (_step < 0)
            {
                currentStep = steps[curStep];
                guideDrag.m_step = curStep;
                guideDrag.ShowButtonIcon[curStep].SetActive(true);
            }
            else
            {
                WorkspaceManager.Instance.GameController.ResetGuideTarget();
                BlockingPanel.isBlocking = false;
                HideButtonIcon();
            }
        }
        guideClick();
    }

    /// <summary>
    /// Hides every guide child, detaches any picture item's copied block icon, then moves the index
    /// by next, which is negative when paging back; past the end, it re-enables the remembered
    /// masked buttons and closes the panel.
    /// </summary>
    public void guideClick(int next = 1)
    {
        for (int i = 0; i < m_childArr.Length; i++)
        {
            m_childArr[i].gameObject.SetActive(false);
            GuidePictureItem item = m_childArr[i].GetComponent<GuidePictureItem>();
            if (item && item.blockIconCopy)
            {
                item.blockIconCopy.transform.SetParent(null);
                item.blockIconCopy = null;
            }
        }
        currentStep += next;
        guidePic.removeModels();
        if (currentStep < guideConfig.Count)
        {
            showGuide(guideConfig[currentStep]);
        }
        else
        {
            if (restButtonArr != null)
            {
                HideButtonClick(restButtonArr, true);
            }
            CloseGuidePanel();
        }
    }

    private string m_ButtonName;
    private string[] restButtonArr;

    /// <summary>
    /// 检测是否能翻页
    /// </summary>
    /// <param name="_index">上/下一页：1/-1</param>
    public void ChangePage(int _index)
    {
        // Only moves to an index below 0 are refused; moving forward past the last step closes the
        // guide through guideClick, e.g. step 0 with _index -1 is ignored.
        int index = currentStep + _index;
        if (index < 0)
        {
            return;
        }
        guideClick(_index);
    }

    private void CloseGuidePanel()
    {
        CanActiveBlocks(true);
        //解锁
        WorkspaceManager.Instance.start_btn.m_buttonArr[4].interactable = true;
        gameObject.SetActive(false);
    }

    private void OnBackGroundClick()
    {
        // Only the first picture item found under the panel has its models removed before
        // advancing.
        GuidePictureItem _guide = GetComponentInChildren<GuidePictureItem>();
        if (_guide)
        {
            _guide.removeModels();
        }
        guideClick();
    }

    public void HideButtonIcon()
    {
        guideDrag.HideButtonIcon();
    }

    /// <summary>
    /// 使选中的Button不可点击
    /// </summary>
    /// <param name="_maskArr">遮罩按钮名称数组</param>
    /// <param name="_flag">使其为：可点击/不可点击</param>
    private void HideButtonClick(string[] _maskArr, bool _flag = false)
    {
        // Each step's buttons are added to the ones remembered, so all of them are re-enabled when
        // the guide ends.
        restButtonArr = _flag || restButtonArr == null ? _maskArr : restButtonArr.Concat(_maskArr).ToArray();
        for (int i = 0; i < _maskArr.Length; i++)
        {
            // Buttons are found by name, so every masked name must match an active object that has
            // a Button.
            GameObject.Find(_maskArr[i]).GetComponent<Button>().interactable = _flag;
        }
    }

    /// <summary>
    /// Clearing both indices lets SetGuideConfig accept a new guide.
    /// </summary>
    public void ResetData()
    {
        currentStep = 0;
        curStep = 0;
    }
}
