/*
 * Converts a transform's world position to a point local to the canvas's RectTransform by
 * projecting it through the canvas's world camera to screen space first.
 */
using UnityEngine;

public static class Extension
{
    public static Vector2 TransformToCanvasLocalPosition(this Transform current, Canvas canvas)
    {
        var screenPos = canvas.worldCamera.WorldToScreenPoint(current.transform.position);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screenPos, canvas.worldCamera, out localPos);
        return localPos;
    }
}
