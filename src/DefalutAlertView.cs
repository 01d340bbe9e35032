/*
 * Shows a confirm/cancel alert whose height follows its text. The content is set, canvases are
 * forced to lay out, and the panel becomes the text height plus 135. Confirm and Cancel close the
 * parent PopAnimation before invoking their optional action.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class DefalutAlertView : MonoBehaviour {
	public Text contentText;
	public string content;

	public System.Action confirmAction;
	public System.Action cancelAction;

	public Text confirmLabel;
	public Text cancelLabel;

	RectTransform rt;

	void Awake(){
		rt = GetComponent<RectTransform>();
	}

	// Use this for initialization
	void Start () {
		contentText.text = content;
		Canvas.ForceUpdateCanvases();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x,contentText.GetComponent<RectTransform> ().sizeDelta.y+ 135);
		Canvas.ForceUpdateCanvases();

		// Button labels follow the selected language, Chinese or otherwise English.
		confirmLabel.text = SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese?"确认":"YES"; 
		cancelLabel.text  = SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese?"取消":"Cancel";
	}

	public void Confirm() {
		
		GetComponentInParent<PopAnimation>().close ();
		if(confirmAction!=null)
			confirmAction();
	}

	public void Cancel() {
		GetComponentInParent<PopAnimation>().close ();
		if(cancelAction!=null)
			cancelAction();
	}
}
