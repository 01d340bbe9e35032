/*
 * Creates popups from prefabs under the AlertView resources folder and parents them to a canvas
 * found by name. It returns the component so callers can chain the extension setters. The setters
 * only store fields, and AlertView applies them when its deferred setup runs, so a chain must
 * finish in the same frame as creation. The loading view is tracked through one static reference
 * so it can be closed from anywhere.
 */
using System;
using UnityEngine;

/// <summary>
/// 全局弹出器控制
/// </summary>
public class AlertViewManager : MonoBehaviour {

    public static GameObject loadingView;

    /// <summary>
    /// The named canvas must exist in the scene. A null title leaves the popup without a header.
    /// </summary>
    public static AlertView ShowAlertView(string title = null, bool canClose = true, string canvasName = "Canvas") {
        GameObject alertViewObj =  (GameObject)Instantiate(Resources.Load("AlertView/AlertView"),Vector3.zero,Quaternion.identity);
        alertViewObj.transform.SetParent(GameObject.Find(canvasName).transform);
        alertViewObj.transform.localScale = Vector3.one;
        AlertView alertView = alertViewObj.GetComponent<AlertView>();
        alertView.canClose = canClose;
        alertView.title = title;
        return alertView;
    }

    //示例AlertViewManager.ShowConfirmView(`msg`,sure=>{},cancle=>{},edit=> edit.yourPorperty = xxx);
    public static AlertView ShowConfirmView(string content,Action confirmAction = null,Action cancelAction = null,Action<DefalutAlertView> contentComponent = null) {
        // The title is entry 92 from LanguageManager. The contentComponent callback runs before
        // content and the two actions are assigned, so those three fields always end up as passed
        // here, even if the callback set them.
        return ShowAlertView(SingletonTemplate<LanguageManager>.Instance.Get(92)).SetContentView(Resources.Load("AlertView/DefalutAlertView") as GameObject,obj => {
            DefalutAlertView defalutAlertView =  obj.GetComponent<DefalutAlertView>();
            if (contentComponent != null) {
                contentComponent(defalutAlertView);
            }
            defalutAlertView.content = content;
            defalutAlertView.confirmAction = confirmAction;
            defalutAlertView.cancelAction = cancelAction;});
    }

    /// <summary>
    /// Uses the title-less prefab and always the canvas named Canvas. With no content set,
    /// AlertView shows msg in its label.
    /// </summary>
    public static AlertView ShowWithoutTitle(string msg, bool canClose = true) {
        GameObject alertViewObj =  (GameObject)Instantiate(Resources.Load("AlertView/AlertViewWithoutTitle"),Vector3.zero,Quaternion.identity);
        alertViewObj.transform.SetParent(GameObject.Find("Canvas").transform);
        alertViewObj.transform.localScale = Vector3.one;
        AlertView alertView = alertViewObj.GetComponent<AlertView>();
        alertView.canClose = canClose;
        alertView.msg = msg;
        return alertView;
    }


    public static ToastView ShowToast(string title,string CanvasName = "Canvas")
    {
        // A null or empty title returns null before anything is created. A missing canvas also
        // makes this return null.
        if(String.IsNullOrEmpty(title))return null;
        GameObject ToastViewObj =  (GameObject)Instantiate(Resources.Load("AlertView/ToastView"));
        GameObject Canvas = GameObject.Find(CanvasName);
        if (Canvas != null) {
            ToastViewObj.transform.SetParent (Canvas.transform);
        } else {
            Debug.Log("ShowToast has something bugs");
            return null;
        }
        
        ToastViewObj.transform.localScale = Vector3.one;
        ToastView toastView = ToastViewObj.GetComponent<ToastView>();
        toastView.content = title;
        return toastView;
    }

    public static GameObject ShowLoadingView(string canvasName = "Canvas") {
        GameObject LoadingViewObj =  (GameObject)Instantiate(Resources.Load("AlertView/LoadingView"));

		LoadingViewObj.transform.SetParent (GameObject.Find (canvasName).transform);
		LoadingViewObj.transform.localScale = Vector3.one;
		LoadingViewObj.transform.localPosition = Vector3.zero;

        // Only the latest loading view is tracked, so a second one closes the first rather than
        // leave it without a handle.
        if (loadingView != null) Destroy(loadingView);
        loadingView = LoadingViewObj;
        return LoadingViewObj;
    } 

    /// <summary>
    /// Destroy takes effect at the end of the frame and leaves loadingView set. Unity's overloaded
    /// null check reports a destroyed object as null, so a later call finds nothing to destroy.
    /// </summary>
    public static void CloseLoading() {
        if (loadingView != null) {
            Destroy(loadingView,0f);
        }
    }


}

public static class AlertViewManagerExtension
{
    public static ToastView SetCanvas(this ToastView selfObj,string canvasName)
    {
          selfObj.transform.SetParent(GameObject.Find(canvasName).transform);
          selfObj.transform.localScale = Vector3.one;
          return selfObj;          
    }

    public static ToastView SetDestoryAction(this ToastView selfObj,Action destroyAction)
    {
        selfObj.destroyAction = destroyAction;
        return selfObj;
    }

    public static ToastView SetIcon(this ToastView selfObj,Sprite icon)
    {
        selfObj.icon = icon;
        return selfObj;
    }

    /// <summary>
    /// Like the other AlertView setters, this only stores the value, so it has effect only if
    /// called before setup runs.
    /// </summary>
    public static AlertView SetTitle(this AlertView selfObj,string title)
    {
        selfObj.title = title;
        return selfObj;
    }
    public static AlertView SetMessage(this AlertView selfObj,string msg)
    {
        selfObj.msg = msg;
        return selfObj;
    }
    public static AlertView SetCanClose(this AlertView selfObj,bool close = true)
    {
        selfObj.canClose = close;
        return selfObj;
    }

    public static AlertView SetCanvas(this AlertView selfObj,string canvasName)
    {
        selfObj.transform.SetParent(GameObject.Find(canvasName).transform);
        selfObj.transform.localScale = Vector3.one;
        return selfObj;
    }

    /// <summary>
    /// Instantiates the prefab without a parent and runs contentComponent on it at once.
    /// AlertView.setup later moves it under contentView and sizes the popup around it.
    /// </summary>
    public static AlertView SetContentView(this AlertView selfObj,GameObject contentPrefab,Action<GameObject> contentComponent = null)
    {
          GameObject contentObj = GameObject.Instantiate(contentPrefab);

          selfObj.content = contentObj;
          if (contentComponent != null) {
                contentComponent(contentObj);
          }
          return selfObj;
    }
}
