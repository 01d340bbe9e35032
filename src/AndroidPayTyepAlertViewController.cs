/*
 * Forwards WeChat and Alipay button clicks to callbacks set by the caller; a callback left
 * unassigned makes its click do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidPayTyepAlertViewController : MonoBehaviour
{
    public System.Action wechatButtonDidClick;
    public System.Action alipayButtonDidClick;
    public AndroidPayTyepAlertViewController()
    {
        
    }

    public void WechatButtonDidClick()
    {
        wechatButtonDidClick?.Invoke();
    }
    public void AlipayButtonDidClick()
    {
        alipayButtonDidClick?.Invoke();
    }
}
