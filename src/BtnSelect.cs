/*
 * Shows a two-choice picker for an if block's condition. Opening it moves it onto the block's
 * select button and shows the options and an oversized close panel. While open, each frame it
 * follows that button. A choice writes its index into the block's parameters, swaps the icon and
 * hides the picker.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnSelect : MonoBehaviour
{
	public IfItem parentBlock;
	public Sprite emptyIcon;
	public Button switchBtn;
	public Transform selectionContainer;
	public Button selectionBtn1;
	public Button selectionBtn2;
	public RectTransform closePanel;

	private Vector2 originalPos;
	private bool isShowing;
	private Image m_btnSelectImage;

	//选择判断条件
	public void showSelection(IfItem parent)
	{
		parentBlock = parent;
		originalPos = transform.position;
		transform.position = parentBlock.btnSelectBtn.transform.position;
		selectionContainer.gameObject.SetActive(true);
		closePanel.gameObject.SetActive(true);
		var workspaceRectSize = WorkspaceManager.Instance.BlocklyRootCanvasRect.sizeDelta;
		
		// The close panel is sized to twice the workspace canvas in each dimension.
		closePanel.sizeDelta = new Vector2(workspaceRectSize[0] * 2, workspaceRectSize[1] * 2);
		isShowing = true;
	}
	
	public void hideSelection()
	{
		transform.position = originalPos;
		selectionContainer.gameObject.SetActive(false);
		closePanel.gameObject.SetActive(false);
		isShowing = false;
	}

	private void Start()
	{
		//第一个按钮就是条件满足
		selectionBtn1.onClick.AddListener(() => selectionClick(0));
		selectionBtn2.onClick.AddListener(() => selectionClick(1));
	}

	private void Update()
	{
		if (isShowing)
		{
			// originalPos is overwritten every frame while showing, so hideSelection restores the
			// last followed position, not the one from before showSelection.
			originalPos = transform.position;
			transform.position = parentBlock.btnSelectBtn.transform.position;
		}
		
	}

	public void selectionClick(int selection)
	{
		parentBlock.item.parameters = selection;
		parentBlock.BtnSelectImage.sprite = parentBlock.IconArr[selection];
		hideSelection();
	}
}
