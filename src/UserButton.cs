/*
 * Shows the current user's name and selected avatar on a button; pressing it opens an alert
 * holding the user view prefab.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UserButton : MonoBehaviour
{

    public Image userHeadImg;
    public Text userNameText;
    public GameObject userViewPrefab;
    // this can change
    int headImg;
    string UID;
    string userName;

    // Start is called before the first frame update
    void Start()
    {
        // Copies name, UID and avatar number from UserManager once at Start; only the name is
        // shown.
        headImg = UserManager.Instance.headImg;
        UID = UserManager.Instance.UID;
        userName = UserManager.Instance.username;
        userNameText.text = userName;
        SetUserAvatar();
    }

    // set avatar icon for user
    public void SetUserAvatar()
    {
        // Scans every avatar and uses the sprite of any marked Selected; if several are, the last
        // one visited wins, and if none is, the image keeps its sprite.
        foreach (var item in AvatarManager.Instance.avatarDict)
        {
            if (item.Value.avatarStatus == (int)AvatarItem.AvatarItemStatus.Selected)
            {
                userHeadImg.sprite = ImageManager.Instance.AvatarSpriteDict[item.Key];
            }
        }
    }

    public void HandlerButton()
    {
        AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(113)).SetContentView(userViewPrefab, (obj) =>
        {
            // add button 
            obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                print("buy");
            });

        });

    }
}
