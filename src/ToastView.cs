/*
 * Builds a toast that sizes itself to its text. It drops in from y 200 to −80, waits two seconds,
 * slides back up, then runs destroyAction and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ToastView : MonoBehaviour {
	public Text title;
	public Image iconView;
	public System.Action destroyAction;

	public string content;
	public Sprite icon;
	Font font;

	// Use this for initialization
	void Start () {
		RectTransform root = GetComponent<RectTransform>();
		title.text = content;
		font = title.font;

		iconView.gameObject.SetActive(icon != null);
		title.alignment = icon != null ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
		iconView.sprite = icon;

		int fontSize = 45;
		font.RequestCharactersInTexture(content, fontSize, FontStyle.Normal);

		CharacterInfo chr;
		// Width sums each character's advance at size 45, and 1900 or more is cut to 900. An icon
		// then adds 100 and padding adds 80; for example, 500 with an icon gives 680.
		float width = 0;
		for (int i = 0; i < content.Length;i++) {
			//获取单个字符的信息
			font.GetCharacterInfo(content[i], out chr, fontSize);
			width += chr.advance;
		}

		if(width>=1900){
			width = 900;
		}

		width += ((icon != null) ? 100 : 0);
		root.sizeDelta = new Vector2(width+80, 108);

		root.DOAnchorPos3D(new Vector3(0, 200, 0), 0f);
		root.DOAnchorPosY(-80, 1f).SetEase(Ease.OutQuart);
		root.DOAnchorPosY(200, 1f).SetEase(Ease.OutQuart).SetDelay(2).OnComplete(()=>{
			if(destroyAction!=null){
				destroyAction();
			}
			GameObject.Destroy(this.gameObject,0);
		});
	}
}
