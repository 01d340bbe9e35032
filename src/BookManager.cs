/*
 * Drives a handbook screen made of category buttons, page tabs, localized note text, a 3D model
 * under Blockshow and up to four image slots. OnButtonClick picks a category and OnPageClick picks
 * a page within it, and both go through DisplayHandBook, which redraws everything from
 * HandBookData[category].HandBookModel[page]. m_lastIndex holds the current category and
 * m_lastIndex2 the last page shown for each category, so switching back to a category returns to
 * that page. Start must run first, since it allocates m_lastIndex2 and selects category 0, and
 * OnPageClick indexes with m_lastIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BookManager : MonoBehaviour
{
    /// <summary>
    /// Image slot setting for a page. ImageObjIndex picks both the slot in ImageObjectArr and the
    /// case in DisplayHandBook's switch. ImageAngle is a rotation for slot 3 and an anchored
    /// position for slot 2.
    /// </summary>
    [System.Serializable]
    public class ImageModel
    {
        //UI组件
        [Range(1, 4)]
        public int ImageObjIndex;
        public Sprite Sprites;
        public Vector3 ImageAngle;
    }

    [System.Serializable]
    public class HandBookModel
    {
        public GameObject ObjectModel;
        public Vector3[] ModelVector3;
        public string[] Font;
        public ImageModel[] ImageModels;
        public Vector3 Animation;
    }

    [System.Serializable]
    public class HandBookModels
    {
        public HandBookModel[] HandBookModel;
    }

    //参考资源
    public Sprite[] ButtonSprite;
    /// <summary>
    /// ButtonSprite indices as used below: 0 is the idle category button, 1 the selected one, 2 an
    /// idle page tab and 3 the selected tab. NoteColor 0 is the idle label colour and 1 the
    /// selected one.
    /// </summary>
    public Color[] NoteColor;
    public Image[] ButtonImageArr;
    public Text[] ButtonNoteText;
    //笔记本
    public Text[] Note;
    public RectTransform NoteRect;
    //展示区域
    public RectTransform Blockshow;
    public Image[] PageImageArr;
    //音效组件
    public telteNiaAudioController AudioController;
    //数据组件
    public Image[] ImageObjectArr;
    private int m_lastIndex;
    private int[] m_lastIndex2;
    private Tween m_tween;                   //移动动画
    public RectTransform[] ImageObjectRect;

    //手册内容
    public HandBookModels[] HandBookData;
    private int m_fontIndex;

    private void Start()
    {
        m_lastIndex = -1;
        m_lastIndex2 = new int[HandBookData.Length];
        // The doubling spaces languages two strings apart: with LanguageIndex 1 the offset is 2,
        // and Note[i] reads Font[i + 2].
        m_fontIndex = SingletonTemplate<GameManager>.Instance.LanguageIndex * 2;
        InitLanguage();
        OnButtonClick(0);
    }

    private void InitLanguage()
    {
        // For Chinese the labels are left as they are. Other languages take button i's label from
        // LanguageManager entry 38 + i.
        if(SingletonTemplate<GameManager>.Instance.SelectLanguage != GameManager.Language.Chinese)
        {
            for (int i = 0; i < ButtonNoteText.Length; i++)
            {
                ButtonNoteText[i].text = SingletonTemplate<LanguageManager>.Instance.Get(38 + i);
            }
        }
        
    }

    public void OnPageClick(int _index)
    {
        if (m_lastIndex2[m_lastIndex] == _index)
        {
            return;
        }
        // The old tab goes back to the idle sprite here, because DisplayHandBook only marks the
        // new one.
        PageImageArr[m_lastIndex2[m_lastIndex]].overrideSprite = ButtonSprite[2];
        m_lastIndex2[m_lastIndex] = _index;
        DisplayHandBook(m_lastIndex, m_lastIndex2[m_lastIndex]);
    }

    public void OnButtonClick(int _index)
    {
        if(m_lastIndex == _index)
        {
            return;
        }
        if(m_lastIndex != -1)
        {
            ButtonImageArr[m_lastIndex].overrideSprite = ButtonSprite[0];
            ButtonNoteText[m_lastIndex].color = NoteColor[0];
        }
        //设置当前
        m_lastIndex = _index;
        ButtonImageArr[_index].overrideSprite = ButtonSprite[1];
        DisplayHandBook(m_lastIndex, m_lastIndex2[m_lastIndex]);
    }

    private void DisplayHandBook(int _index, int _index2)
    {
        //播放按钮音效
        AudioController.BlockClick();
        ButtonNoteText[_index].color = NoteColor[1];

        // Tabs show only when the category has more than one page. With a single page every tab is
        // hidden.
        int pageCount = HandBookData[_index].HandBookModel.Length;
        for (int i = 0; i < PageImageArr.Length; i++)
        {
            if(i < pageCount && pageCount > 1)
            {
                PageImageArr[i].gameObject.SetActive(true);
                PageImageArr[i].overrideSprite = ButtonSprite[2];
            }else
            {
                PageImageArr[i].gameObject.SetActive(false);
            }
        }
        PageImageArr[_index2].overrideSprite = ButtonSprite[3];

        for (int i = 0; i < Note.Length; i++)
        {
            // The data stores line breaks as a backslash followed by n, and they become real
            // newlines here.
            Note[i].text = HandBookData[_index].HandBookModel[m_lastIndex2[_index]].Font[i + m_fontIndex].Replace("\\n", "\n");
        }

        // The note box widens from 368 to 460 when the first note is longer than five characters.
        if(Note[0].text.Length > 5)
        {
            NoteRect.sizeDelta = new Vector2(460, 118);
        }else
        {
            NoteRect.sizeDelta = new Vector2(368, 118);
        }
        // The copy is made before setModelSize clears Blockshow, but it is parented only
        // afterwards, so the clearing loop leaves it alone.
        setModelSize(Instantiate(HandBookData[_index].HandBookModel[m_lastIndex2[_index]].ObjectModel), HandBookData[_index].HandBookModel[m_lastIndex2[_index]].ModelVector3);
        ImageModel[] imageArray = HandBookData[_index].HandBookModel[m_lastIndex2[_index]].ImageModels;
        for (int i = 0; i < ImageObjectArr.Length; i++)
        {
            ImageObjectArr[i].gameObject.SetActive(false);
        }
        if (imageArray.Length > 0)
        {
            for (int i = 0; i < imageArray.Length; i++)
            {
                ImageObjectArr[imageArray[i].ImageObjIndex].gameObject.SetActive(true);
                switch (imageArray[i].ImageObjIndex)
                {
                    case 1:
                        ImageObjectArr[0].gameObject.SetActive(true);
                        ImageObjectArr[imageArray[i].ImageObjIndex].overrideSprite = imageArray[i].Sprites;
                        ImageObjectRect[0].sizeDelta = new Vector2(imageArray[i].Sprites.rect.width, imageArray[i].Sprites.rect.height);
                        break;
                    case 2:
                        //结束上一次动画
                        if (m_tween != null)
                        {
                            m_tween.Complete();
                            m_tween.Kill();
                        }
                        //开启当前动画
                        ImageObjectArr[0].gameObject.SetActive(true);
                        // ImageAngle's x and y serve as the end position, and the slide starts 100
                        // units to the left of it. For example, x 50 starts at -50 and moves to 50
                        // over half a second.
                        ImageObjectRect[1].anchoredPosition = imageArray[i].ImageAngle;
                        float _distance = 100;
                        float _initPosX = ImageObjectRect[1].anchoredPosition.x;
                        ImageObjectRect[1].anchoredPosition = new Vector2(_initPosX - _distance, ImageObjectRect[1].anchoredPosition.y);
                        // Auto kill is off so that AnimationComplete can Restart this same tween.
                        m_tween = DOTween.To(() => ImageObjectRect[1].anchoredPosition, x => ImageObjectRect[1].anchoredPosition = x, new Vector2(_initPosX, ImageObjectRect[1].anchoredPosition.y), 0.5f).OnComplete(AnimationComplete).SetAutoKill(false);                      
                        break;
                    case 3:
                        ImageObjectArr[3].GetComponent<RectTransform>().localEulerAngles = imageArray[i].ImageAngle;
                        break;
                    case 4:
                        ImageObjectArr[4].overrideSprite = imageArray[i].Sprites;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Repeats the slide. While ImageObjectRect[1] is active it waits 500 ms and restarts the
    /// tween, giving slide, pause, slide. Once it is inactive, the tween is killed and cleared.
    /// </summary>
    async void AnimationComplete()
    {
        if (ImageObjectRect[1].gameObject.activeSelf)
        {
            await System.Threading.Tasks.Task.Delay(500);
            m_tween.Restart();
        }else
        {
            m_tween.Kill();
            m_tween = null;
        }
        
    }

    /// <summary>
    /// 改变模型尺寸
    /// </summary>
    /// <param name="model"></param>
    /// <param name="v3"></param>
    private void setModelSize(GameObject model, Vector3[] v3)
    {
        //先销毁前一个模型
        removeModels();
        model.transform.SetParent(Blockshow, false);
        model.transform.localPosition = v3[0];
        model.transform.localScale = v3[1];
        if(v3.Length == 3)
        {
            model.transform.localEulerAngles = v3[2];
        }
    }

    public void removeModels()
    {
        while (Blockshow.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so each child is detached first to
            // make childCount drop and let the loop end.
            Transform children = Blockshow.GetChild(0);
            children.SetParent(null);
            Destroy(children.gameObject);
        }
    }

    void OnDestroy()
    {
        if (m_tween != null)
        {
            m_tween.Kill();
        }
    }

}
