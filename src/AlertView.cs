/*
 * Lays out a popup. After Start, setup sizes a title header from the measured width of the title.
 * It then sizes the body either around a content object supplied through AlertViewManager or
 * around a message label, animating the height over 0.2 seconds. close hands off to a PopAnimation
 * on the same object, and GetPreferredSize measures a label through its ContentSizeFitter.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlertView : MonoBehaviour {
    public Text titleLable;
    public GameObject content;
    public Transform contentView;
    public Transform alertView;
    public string title;
    public string msg;
    public Text msgLabel;
    public GameObject closeButton;
    public bool canClose = true;
    private RectTransform rt;
    private Font font;

    // Use this for initialization
    void Start () {
        closeButton.SetActive(canClose);
        rt = alertView.GetComponent<RectTransform>();;
        // setup reads title, content and msg, so values given through the AlertViewManager setters
        // in the frame the popup is created are in place when it runs. rt must be set here before
        // it runs.
        Invoke("setup",0.01f);
    }

    /**
        示例：ShowAlertView(`Title`).SetContentView(`ContentPrefab path`,contentObj=> contentObj.GetComponent`Type`().content = "hello word");
     */
    void setup() {
        if (!string.IsNullOrEmpty(title))
        {
            titleLable.text = title;
            font = titleLable.font;

            int characterSize = 60; // or whatever size you're using

            // Glyphs must be in the font texture at size 60 before GetCharacterInfo reports their
            // advance widths.
            font.RequestCharactersInTexture(title, characterSize, FontStyle.Normal);

            CharacterInfo characterInfo;
            float totalWidth = 0;
            
            for (int i = 0; i < title.Length; i++){

               font.GetCharacterInfo(title[i], out characterInfo, characterSize);

               totalWidth += characterInfo.advance;
            }
            Debug.Log("widht = " + totalWidth);
            // The summed advance is capped at 414. For example, a sum of 200 gives a header 276
            // wide and 97 high, and a sum of 500 gives 490 wide.
            if (totalWidth >= 414) {
                totalWidth = 414;
            }
            titleLable.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2( 76f + totalWidth, 97f);
        }else
        {
            titleLable.transform.parent.gameObject.SetActive(false);
        }        
            
        if(content != null)
        {
            // The content is reparented under contentView and reset to the local origin at unit
            // scale. The popup is then sized to the content's rect plus a margin.
            content.transform.SetParent(contentView);
            content.transform.localPosition = Vector3.zero;
            content.transform.localScale = Vector3.one;
            content.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

            if(titleLable != null)
            {
                rt.sizeDelta = new Vector2(content.GetComponent<RectTransform>().rect.width + 120 ,rt.sizeDelta.y );
                rt.DOSizeDelta(new Vector2(rt.sizeDelta.x , content.GetComponent<RectTransform>().rect.height + 200),0.2f);
            }else
            {                
                rt.sizeDelta = new Vector2(content.GetComponent<RectTransform>().rect.width + 150 ,rt.sizeDelta.y ); 
                rt.DOSizeDelta(new Vector2(rt.sizeDelta.x , content.GetComponent<RectTransform>().rect.height + 250),0.2f);
            }
        }
        else
        {
            msgLabel.text = msg;
            msgLabel.gameObject.SetActive(true);
            Vector2 labelSize = GetPreferredSize(msgLabel.gameObject);
            // A message popup is always 635 wide. Its height is the label's preferred height plus
            // 200, e.g. 300 for a label 100 high.
            rt.sizeDelta = new Vector2(635 ,rt.sizeDelta.y );
            rt.DOSizeDelta(new Vector2(rt.sizeDelta.x , labelSize.y + 200),0.2f);  
        }
     }

    /// <summary>
    /// Re-animates the popup height for content whose size changed after setup. It does nothing
    /// when no content object was given.
    /// </summary>
    public void SetupContentViewHeight(float height) {
        if(content != null)
        {
            if(titleLable != null)
            { 
                rt.DOSizeDelta(new Vector2(rt.sizeDelta.x , height + 200),0.2f);
            }else
            {                
                rt.DOSizeDelta(new Vector2(rt.sizeDelta.x , height + 250),0.2f);
            }
        }
     }

     public void close(){
        if (!canClose) return;
        this.GetComponent<PopAnimation>().close();
    }

    /// <summary>
    /// Rebuilds the layout first so the measured size reflects the current text. obj needs a
    /// RectTransform and a ContentSizeFitter, whose mode on each axis picks the minimum or the
    /// preferred size.
    /// </summary>
    public Vector2 GetPreferredSize(GameObject obj)
    {
        var size = new Vector2();

        LayoutRebuilder.ForceRebuildLayoutImmediate(obj.GetComponent<RectTransform>());

        size.x = HandleSelfFittingAlongAxis(0, obj);
        size.y = HandleSelfFittingAlongAxis(1, obj);

        return size;
    }

    private float HandleSelfFittingAlongAxis(int axis, GameObject obj)
    {
        var fitting = axis == 0 ? obj.GetComponent<ContentSizeFitter>().horizontalFit : obj.GetComponent<ContentSizeFitter>().verticalFit;

        if (fitting == ContentSizeFitter.FitMode.MinSize)
            return LayoutUtility.GetMinSize(obj.GetComponent<RectTransform>(), axis);
        else
            return LayoutUtility.GetPreferredSize(obj.GetComponent<RectTransform>(), axis);
    }

    
}
