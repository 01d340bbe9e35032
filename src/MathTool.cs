/*
 * Static helpers that map world positions to canvas coordinates and wrap lists as LitJson arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class MathTool 
{
    /// <summary>
    /// 获取目标节点在屏幕中的位置
    /// </summary>
    /// <param name="rectCanvas"></param>
    /// <param name="_targetPos"></param>
    /// <returns></returns>
    public static Vector2 GetTargetScreenPos(RectTransform rectCanvas, Vector3 _targetPos)
    {
        Vector2 vNeedGetSize = rectCanvas.sizeDelta; // 得到画布的宽高
        Vector3 viewPos = Camera.main.WorldToViewportPoint(_targetPos); // 得到目标节点对于相机的视口坐标
        // Shifts the 0 to 1 viewport range so it is centred on zero, then scales it by the canvas
        // size. For example, viewport (0.75, 0.5) on a 1920x1080 canvas gives (480, 0).
        Vector2 vOriginObjPos = new Vector2(viewPos.x - 0.5f, viewPos.y - 0.5f);
        Vector2 vEndPos = new Vector2(vOriginObjPos.x * vNeedGetSize.x, vOriginObjPos.y * vNeedGetSize.y);
        return vEndPos;
    }

    public static LitJson.JsonData PickData<T>(List<T> listTemp)
    {
        LitJson.JsonData jsonDataTemp = new LitJson.JsonData();
        // An empty list still yields a JSON array with no elements.
        jsonDataTemp.SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < listTemp.Count; i++)
        {
            jsonDataTemp.Add(listTemp[i]);
        }
        return jsonDataTemp;
    }
}
