/*
 * Fills a picture-guide dialog from a dash-separated config string and the inspector-assigned
 * GuidePicModel entries. The first field picks the model entry. With four fields, the title, block
 * name, pictures, page dots and tip visuals are also set, and the model preview and dialog text
 * are updated in every case. A tip slide animation replays itself through AnimationComplete while
 * the dialog stays active and is stopped once it is hidden.
 */
using DG.Tweening;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class GuidePictureItem : GuideBaseItem
{
    public RectTransform Blockshow;
    public Image ImageDialogBlock;
    public Text ImageDialogText;
    public Text ImageDialogBlockName;
    [HideInInspector] public GameObject blockIconCopy;
    public GuidePicModel[] m_GuidePicArr;//所有的引导模型
    public RectTransform ImagePanelRect;
    public Image[] PicImage;
    public Text GuidePicTitle;
    public Sprite[] m_pageSprite;
    public Image[] m_pageImage;
    public CheckDragDirection Dragbackground;
    public GameObject BtnPre;
    public Image TipsImage;//提示性的一张图片
    public RectTransform TipsAnimation;
    Tween m_tween;
    //自创类型模型实体
    [System.Serializable]
    public class GuidePicModel
    {
        public Vector2 titleSizes;//标题的尺寸
        public GameObject gameObject;
        public Vector3[] modelV3;//Position  LocalScale  LocalRotation（Optional）
        public Sprite[] picSprites;
        public Vector2[] picSizes;//Optional 如果存在

        public Vector2 ImagePanelSize;
        public TipsImageData[] TipsImageData;//提示性的物块样式
        public TipsAnimationData TipsAnimationData;//提示性的动画
        /// <summary>
        /// Read by NewShow as count-current, for example 3-1.
        /// </summary>
        public string pageState;
    }

    [System.Serializable]
    public class TipsImageData
    {
        public Sprite TipsSprite;
        public Vector2 Pos;
        public Vector3 Angle;
        public Vector2 Size;
    }

    [System.Serializable]
    public class TipsAnimationData
    {
        public Sprite TipsSprite;
        /// <summary>
        /// Only x is used: the tip starts this far left of its resting x and slides back.
        /// </summary>
        public Vector2 DifferencePos;//水平方向的差距
    }
    void NewShow(string guideImageCfg)
    {
        // For 2-Title-Name-Body, entry 2 is used, with title Title, block name Name and text Body
        // taken from the last field. Any field count other than four only updates the model and
        // the text. Dashes always split fields, so no field can contain one.
        string[] strArr = guideImageCfg.Split(new char[] { '-' });
        int index = int.Parse(strArr[0]);
        if (strArr.Length == 4)
        {
            GuidePicTitle.text = strArr[1];
            GuidePicTitle.transform.parent.GetComponent<RectTransform>().sizeDelta = m_GuidePicArr[index].titleSizes;
            ImageDialogBlockName.text = strArr[2];
            ImagePanelRect.sizeDelta = m_GuidePicArr[index].ImagePanelSize;
            for (int j = 0; j < PicImage.Length; j++)
            {
                if (j < m_GuidePicArr[index].picSprites.Length)
                {
                    PicImage[j].gameObject.SetActive(true);
                    RectTransform tempRect = PicImage[j].GetComponent<RectTransform>();
                    // An empty picSizes falls back to each sprite's own rect size; otherwise
                    // picSizes needs an entry for every sprite shown.
                    if (m_GuidePicArr[index].picSizes.Length == 0)
                    {
                        tempRect.sizeDelta = m_GuidePicArr[index].picSprites[j].rect.size;
                    }
                    else
                    {
                        tempRect.sizeDelta = m_GuidePicArr[index].picSizes[j];
                    }
                    PicImage[j].sprite = m_GuidePicArr[index].picSprites[j];
                }
                else
                {
                    PicImage[j].gameObject.SetActive(false);
                }
            }
            //showPage
            bool flagShow = true;
            // A state ending in 0 is the first page, so it gets no previous button. A state
            // without a dash hides both the button and all dots. Anything else shows the button.
            if (m_GuidePicArr[index].pageState.EndsWith("0"))
            {
                BtnPre.SetActive(false);
            }
            else if (m_GuidePicArr[index].pageState.IndexOf('-') < 0)
            {
                flagShow = false;
                BtnPre.SetActive(false);
            }
            else
            {
                BtnPre.SetActive(true);
            }
            for (int j = 0; j < m_pageImage.Length; j++)
            {
                int pageLength = 0;
                string[] indexArr = null;
                if (flagShow)
                {
                    indexArr = m_GuidePicArr[index].pageState.Split(new char[] { '-' });
                    pageLength = int.Parse(indexArr[0]);
                }
                // For 3-1, dots 0 to 2 are enabled, dot 1 gets the current-page sprite
                // m_pageSprite[1] and the rest get m_pageSprite[0]; dots past the count are
                // disabled.
                if (j < pageLength)
                {
                    m_pageImage[j].enabled = true;
                    if (j != int.Parse(indexArr[1]))
                    {
                        m_pageImage[j].overrideSprite = m_pageSprite[0];
                    }
                    else
                    {
                        m_pageImage[j].overrideSprite = m_pageSprite[1];
                    }
                }
                else
                {
                    m_pageImage[j].enabled = false;
                }
            }
            //提示性物块
            if (m_GuidePicArr[index].TipsImageData.Length > 0)
            {
                TipsImage.enabled = true;
                TipsImage.overrideSprite = m_GuidePicArr[index].TipsImageData[0].TipsSprite;
                RectTransform tempRect = TipsImage.GetComponent<RectTransform>();
                if (m_GuidePicArr[index].TipsImageData[0].Size == Vector2.zero)
                {
                    tempRect.sizeDelta = m_GuidePicArr[index].TipsImageData[0].TipsSprite.rect.size;
                }
                else
                {
                    tempRect.sizeDelta = m_GuidePicArr[index].TipsImageData[0].Size;
                }
                tempRect.anchoredPosition = m_GuidePicArr[index].TipsImageData[0].Pos;
                tempRect.localEulerAngles = m_GuidePicArr[index].TipsImageData[0].Angle;
            }
            else
            {
                TipsImage.enabled = false;
            }
            //TIPS动画
            if (m_GuidePicArr[index].TipsAnimationData.TipsSprite != null)
            {
                //设置完图片之后瞬移图片
                TipsAnimation.gameObject.SetActive(true);//显示出动画，开始动画
                float differenceNum = m_GuidePicArr[index].TipsAnimationData.DifferencePos.x;
                float initialNum = TipsAnimation.anchoredPosition.x;
                // The offset is taken from the current x, so the tween returns to that same x.
                // With DifferencePos.x 100 and x 0, the tip starts at -100 and slides to 0 in 0.5
                // s. SetAutoKill(false) keeps the tween alive after it finishes so
                // AnimationComplete can restart it.
                TipsAnimation.anchoredPosition = new Vector2(initialNum - differenceNum, TipsAnimation.anchoredPosition.y);
                //DOMove 会导致左下角显示的原生模式存在问题 所以还是使用TWEEN吧
                m_tween = DOTween.To(() => { return TipsAnimation.anchoredPosition; }, x => TipsAnimation.anchoredPosition = x, new Vector2(initialNum, TipsAnimation.anchoredPosition.y), 0.5f).OnComplete(AnimationComplete).SetAutoKill(false);
            }
            else
            {
                // Without tip animation data, a running tip tween is killed and the tip is hidden.
                if (TipsAnimation.gameObject.activeSelf)
                {
                    TipsAnimation.DOKill(false);//中断了
                    TipsAnimation.gameObject.SetActive(false);
                }
            }
        }
        setModelSize(Instantiate(m_GuidePicArr[index].gameObject), m_GuidePicArr[index].modelV3);
        // Literal backslash-n sequences in the config become real line breaks.
        ImageDialogText.text = strArr[strArr.Length - 1].Replace("\\n", "\n");
        transform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs at the end of each slide. While the dialog is active, it waits 500 ms and replays the
    /// slide from its offset start, giving a repeating loop. Once the dialog is inactive, it
    /// finishes, kills and drops the tween.
    /// </summary>
    async void AnimationComplete()
    {//一次动画至少0.5s
        if (transform.gameObject.activeSelf)
        {
            await Task.Delay(500);//等待0.5秒钟
            m_tween.Restart();
        }
        else
        {
            m_tween.Complete();
            m_tween.Kill();
            m_tween = null;
        }
    }
    public void show(string guideImageCfg)
    {
        NewShow(guideImageCfg);
    }

    void setModelSize(GameObject model, Vector3[] v3)
    {
        // Earlier previews are removed first, so only one model sits under Blockshow.
        removeModels();
        model.transform.SetParent(Blockshow, false);
        // v3 holds position, scale and optionally rotation; fewer than two entries would throw
        // here.
        model.transform.localPosition = v3[0];
        model.transform.localScale = v3[1];
        if (v3.Length == 3)
        {
            model.transform.localEulerAngles = v3[2];
        }
    }

    /// <summary>
    /// Applies one of three fixed dialog and image panel size pairs; any other type uses pair 0.
    /// </summary>
    void setDialogSize(int dialogType)
    {
        //DialogArray:0 代表NPC在屏幕左侧
        //1 代表NPC在右侧
        //2 代表参考积木块在右侧
        Vector2 ImageDialog0 = new Vector2(684, 730);
        Vector2 ImageDialog1 = new Vector2(750, 900);
        Vector2 ImageDialog2 = new Vector2(800, 940);

        Vector2 ImagePanel0 = new Vector2(250, 280);
        Vector2 ImagePanel1 = new Vector2(250, 450);
        Vector2 ImagePanel2 = new Vector2(334, 453);

        RectTransform ImageDialog = GetComponent<RectTransform>();
        RectTransform ImagePanel = ImageDialogBlock.transform.parent.GetComponent<RectTransform>();

        switch (dialogType)
        {
            case 0:
                ImageDialog.sizeDelta = ImageDialog0;
                ImagePanel.sizeDelta = ImagePanel0;
                break;
            case 1:
                ImageDialog.sizeDelta = ImageDialog1;
                ImagePanel.sizeDelta = ImagePanel1;
                break;
            case 2:
                ImageDialog.sizeDelta = ImageDialog2;
                ImagePanel.sizeDelta = ImagePanel2;
                break;
            default:
                ImageDialog.sizeDelta = ImageDialog0;
                ImagePanel.sizeDelta = ImagePanel0;
                break;
        }

    }
    void genBlockImg(string blockType)
    {
        // Copies the toolbox entry named toolbox_ plus the block type. The copy ignores raycasts
        // so it never catches clicks. Its centered anchors and pivot, with a zero position, put it
        // in the middle of the block panel.
        blockIconCopy = Instantiate(GameObject.Find("toolbox_" + blockType));
        blockIconCopy.GetComponent<Image>().raycastTarget = false;
        blockIconCopy.transform.Find("BlockIcon").GetComponent<Image>().raycastTarget = false;
        RectTransform rtransform = blockIconCopy.GetComponent<RectTransform>();
        rtransform.anchorMin = new Vector2(0.5f, 0.5f);
        rtransform.anchorMax = new Vector2(0.5f, 0.5f);
        rtransform.pivot = new Vector2(0.5f, 0.5f);
        blockIconCopy.transform.SetParent(ImageDialogBlock.transform.parent, false);
        rtransform.anchoredPosition3D = Vector3.zero;
    }

    public void removeModels()
    {
        foreach (Transform child in Blockshow.transform)
        {
            // Destroy takes effect at the end of the frame, so the child is detached right away to
            // leave Blockshow empty for the new model.
            child.transform.SetParent(null);
            Destroy(child.gameObject);
        }
    }
}
