/*
 * Animates a UI panel in and out. Start adds a CanvasGroup at alpha 0, drops the panel 300 units
 * and can add a dim mask. show then fades the panel in while sliding its top offset from −300 to
 * 0. hide and close reverse this over half a second; hide deactivates the object and close
 * destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PopAnimation : MonoBehaviour {

	// Use this for initialization
	private CanvasGroup canvasGroup;
	public bool needMask = false;
	public bool autoPlay = true;

	/// <summary>
	/// canvasGroup is assigned in Start, so show, hide and close rely on Start having run.
	/// </summary>
	public void show() {
		canvasGroup.DOFade(1, 0.5f);
		float top = -300;
		DOTween.To (()=> {
			return top;
		}, (x)=> {
			top = x;
		}, 0, 0.5f).SetEase(Ease.OutExpo).OnUpdate(()=>{
			transform.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, top);
		});
	}
	/// <summary>
	/// While this is true, further hide or close calls return at once, so a repeat call can't
	/// restart the fade. It clears when the fade completes.
	/// </summary>
	bool hideing = false;
	public void hide() {
		if (hideing) {
			return;
		}
		hideing = true;
		canvasGroup.DOFade(0, 0.5f).OnComplete(()=>{
			hideing = false;
			gameObject.SetActive(false);
		});
		float top = 0;
		DOTween.To (()=> {
			return top;
		}, (x)=> {
			top = x;
		}, -300, 0.5f).SetEase(Ease.OutExpo).OnUpdate(()=>{
			transform.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, top);
		});
	}

	public void close() {
		if (hideing) {
			return;
		}
		hideing = true;
		canvasGroup.DOFade(0, 0.5f).OnComplete(()=>{
			hideing = false;
			Destroy(gameObject);
		});
		float top = 0;
		DOTween.To (()=> {
			return top;
		}, (x)=> {
			top = x;
		}, -300, 0.5f).SetEase(Ease.OutExpo).OnUpdate(()=>{
			transform.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, top);
		});
	}

	void Start () {
		if (needMask) {
			addMask ();
		}
		gameObject.AddComponent<CanvasGroup>();
		canvasGroup = GetComponent<CanvasGroup> ();
		canvasGroup.alpha = 0;
		transform.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, -300);
		transform.GetComponent<RectTransform> ().offsetMin = new Vector2 (0, -300);
		transform.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, 0, -500);
		if (autoPlay) {
			show ();
		}

	}

	void addMask(){
		GameObject mask = new GameObject ("mask");
		Image maskImage = mask.AddComponent<Image> ();
		mask.transform.SetParent(transform);
		mask.transform.SetSiblingIndex(0);
		mask.transform.localPosition = Vector3.zero;
		// A black image at half alpha, scaled 100 times and placed as the first child, so it draws
		// behind the panel content.
		mask.transform.localScale = new Vector3 (100, 100, 0);
		maskImage.color = new Color (0, 0, 0, 0.5f);
	}

}
