/*
 * Draws a spotlight by passing a center and a radius to the mask material on this item's Image.
 * show finds the target by name, converts its position to canvas coordinates and sets the radius
 * to 600. Update then eases the radius toward 150 over roughly 0.3 seconds with SmoothDamp,
 * writing to the shader only when the value changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuideHighlightItem : GuideBaseItem
{
    public GameObject highlightIcon;
    public Material GuideMask;
    public Camera UICamera;
    Vector4 Focus;
    float current;
    float yVelocity;
    float diameter;
    public GameObject FingerImage;

    void Start()
    {
        // Start replaces any material assigned in the inspector with the Image's own material, so
        // the center and radius are set on the material the Image draws with.
        GuideMask = transform.GetComponent<Image>().material;
    }

    void Update()
    {
        var result = Mathf.SmoothDamp(current, diameter, ref yVelocity, 0.3f);

        if (!Mathf.Approximately(result, current))
        {
            current = result;
            GuideMask.SetFloat("_Silder", current);
        }
    }

    public void show(string targetName,bool isBlock)
    {
        Vector2 viewPos;
        viewPos = new Vector2();

        // Blocks go through MathTool.GetTargetScreenPos on the Blockly root canvas rect; other UI
        // elements use the camera-based TransformToCanvasLocalPosition.
        if (isBlock)
        {
            Vector3 worldPos = GameObject.Find(targetName).transform.position;
            viewPos = MathTool.GetTargetScreenPos(WorkspaceManager.Instance.BlocklyRootCanvasRect, worldPos);
        }else
        {
            GameObject gameObject = GameObject.Find(targetName);
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            Canvas canvas =WorkspaceManager.Instance.BlocklyRootCanvasCanvas;

            Vector2 localPos = rectTransform.TransformToCanvasLocalPosition(canvas);

            viewPos = localPos;
        }
        transform.gameObject.SetActive(true);
		
        Focus=viewPos;
        highlightIcon.SetActive(false);
        GuideMask.SetVector("_Center", Focus);
        // Starting wide at 600 with a target of 150 makes the spotlight shrink onto the target
        // every time a step is shown.
        current = 600;
        diameter = 150;
        GuideMask.SetFloat("_Silder", current);
    }
    Vector2 WordToCanvasPos(Canvas canvas,Vector3 world)
    {
        var viewportPoint = Vector2.zero;
        //使用自适应canvas的万能方法进行转换
        RectTransformUtility.ScreenPointToLocalPointInRectangle((canvas.transform as RectTransform), world, canvas.GetComponent<Camera>(), out viewportPoint);
        return viewportPoint;
    }
}
