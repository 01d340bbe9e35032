/*
 * Fills a user info panel from UserManager and opens follow-up alerts. Start reads isBound once to
 * set the main button's label and role: an unbound user gets a binding form, while a bound user
 * gets a quit confirmation whose button clears the user and loads the welcome scene. The avatar
 * button closes this panel and opens the avatar select view, whose own Button closes it again.
 */
using System.Security.AccessControl;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoView : MonoBehaviour
{
    public Text UID;
    public Text userName;
    public Image userHead;
    public Text btnLabel;

    public GameObject bindingViewPrefab;
    GameObject bindingView;
    public GameObject quitViewPrefab;
    GameObject quitView;

    public GameObject headSelectViewPrefab;
    GameObject headSelectView;

    /// <summary>
    /// Read once in Start; HandleButton relies on it rather than on UserManager.
    /// </summary>
    bool isNeedBinding;
    public void Start()
    {
        isNeedBinding = !UserManager.Instance.isBound;
        UID.text = UserManager.Instance.UID;
        userName.text = UserManager.Instance.username;
        if (isNeedBinding)
        {

            btnLabel.text = LanguageManager.Instance.Get(87);
        }
        else
        {
            btnLabel.text = LanguageManager.Instance.Get(143);
        }
        SetUserAvatar();
    }

    // set avatar icon for user
    public void SetUserAvatar()
    {
        // Uses the sprite of whichever avatar is marked Selected, the last one found if several
        // are.
        foreach (var item in AvatarManager.Instance.avatarDict)
        {
            if (item.Value.avatarStatus == (int)AvatarItem.AvatarItemStatus.Selected)
            {
                userHead.sprite = ImageManager.Instance.AvatarSpriteDict[item.Key];
            }
        }
    }

    public void HandleButton()
    {
        if (isNeedBinding)
        {
            bindingView = AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(87)).SetContentView(bindingViewPrefab, (obj) =>
            {
                // add button 
                obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {

                });
                // Runs inside the content callback, so this info panel closes right after the
                // binding form is placed in the new alert.
                GetComponentInParent<PopAnimation>().close();
            }).gameObject;
        }
        else
        {
            quitView = AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(144)).SetContentView(quitViewPrefab, (obj) =>
            {
                // add button 
                obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    UserManager.Instance.DestoryUser();
                    telteNia.GameSceneManager.LoadScene("welcome");
                });
            }).gameObject;
        }

    }

    public void HandlerHeadSelectButton()
    {
        GetComponentInParent<PopAnimation>().close();
        headSelectView = AlertViewManager.ShowAlertView(string.Empty).SetContentView(headSelectViewPrefab, (obj) =>
        {
            // add button 
            obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                obj.GetComponentInParent<PopAnimation>().close();
            });

        }).gameObject;
    }

}
