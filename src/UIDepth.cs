/*
 * Sets draw order at start. For UI, the object gets its own Canvas with sorting overridden to
 * order; otherwise order is set on every Renderer in the object and its children.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
    public int order;
    //UI类型
    public bool isUI = true;

	// Use this for initialization
	void Start () {
        
		//是否判断为UI
        if (isUI)
        {
            Canvas canvas = GetComponent<Canvas>();
            //获取UI层
            if (canvas == null)
            {
                // A Canvas is added when none exists so that the sorting override has a component
                // to apply to.
                canvas = gameObject.AddComponent<Canvas>();
            }
            //决定UI层的深度值
            canvas.overrideSorting = true;
            canvas.sortingOrder = order;
        }
        else
        {
            //获取所有的Render对象排序值
            Renderer[] rs = GetComponentsInChildren<Renderer>();
            foreach (Renderer item in rs)
            {
                //决定Render对象排序值
                item.sortingOrder = order;
            }
        }	
	}
}
