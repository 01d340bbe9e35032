/*
 * Builds the avatar grid and keeps the selection state the cells share through static fields.
 * Start creates one AvatarItem per avatar that has a sprite, seeding CurrentHeadItemModel and
 * LastSelectedAvatarId from whichever avatar is marked Selected. The confirm button posts the
 * current choice to the server. Only on success are the statuses swapped locally, every cell
 * refreshed and the user button's avatar updated.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class AvatarSelectViewController : MonoBehaviour
{
    public GameObject headItemPrefab;
    public static List<AvatarItem> avatarItemModelList;
    public GameObject headItemContent;
    public static AvatarItemModel CurrentHeadItemModel;
    public static int LastSelectedAvatarId;

    private void Start()
    {
        avatarItemModelList = new List<AvatarItem>();
        CreateAvatarItem();
    }

    private void OnDestroy()
    {
        avatarItemModelList.Clear();
    }

    public void CreateAvatarItem()
    {
        Dictionary<int, AvatarItemModel> avatarDict = SingletonTemplate<AvatarManager>.Instance.avatarDict;
        Dictionary<int, Sprite> AvatarSpriteDict = ImageManager.Instance.AvatarSpriteDict;

        foreach (KeyValuePair<int, AvatarItemModel> pair in avatarDict)
        {
            // Avatars without a sprite in ImageManager are skipped entirely, so they get no cell
            // and do not count toward the layout height.
            if (AvatarSpriteDict.ContainsKey(pair.Key))
            {
                if (pair.Value.avatarStatus == (int)AvatarItem.AvatarItemStatus.Selected)
                {
                    CurrentHeadItemModel = pair.Value;
                    LastSelectedAvatarId = pair.Key;
                }
                GameObject headitemObj = Instantiate(headItemPrefab, headItemContent.transform);
                headitemObj.GetComponent<AvatarItem>().headImage.sprite = AvatarSpriteDict[pair.Key];
                headitemObj.GetComponent<AvatarItem>().Init(avatarDict[pair.Key]);
                avatarItemModelList.Add(headitemObj.GetComponent<AvatarItem>());
            }
        }

        float cellheight = 278;
        // Four cells per row, each 278 high plus 18 spacing, plus 50 padding; for 9 cells that is
        // ceil(2.25) = 3 rows, 3 * 296 + 50 = 938.
        float viewheight = Mathf.Ceil(avatarItemModelList.Count / 4f) * (cellheight + 18) + 50;
        headItemContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, viewheight);
    }

    public static void UpdateHeadItems()
    {
        foreach (AvatarItem temp in avatarItemModelList)
        {
            // Unity's null check skips cells that have already been destroyed.
            if (temp)
            {
                temp.UpdateUI();
            }
        }
    }

    public void HandlerButton()
    {
        PostSetAvatar();
    }

    public void PostSetAvatar()
    {
        int selectedId = CurrentHeadItemModel.avatarId;
        SingletonTemplate<HttpRequest>.Instance.POST($"/api/teltenia/avatars/{selectedId}/use", null, true, (text) =>
        {
            SetAvatar();
            FindObjectOfType<UserButton>().SetUserAvatar();
        }, (error, message) =>
        {
            AlertViewManager.ShowToast(message, "Canvas");
        });
    }

    public void SetAvatar()
    {
        AvatarItemModel current = CurrentHeadItemModel;
        int last = LastSelectedAvatarId;

        // Choosing the avatar already in use changes nothing. Otherwise the previous one, found by
        // LastSelectedAvatarId in AvatarManager's dictionary, drops back to Unlocked.
        if (current.avatarStatus != (int)AvatarItem.AvatarItemStatus.Selected)
        {
            current.avatarStatus = (int)AvatarItem.AvatarItemStatus.Selected;
            SingletonTemplate<AvatarManager>.Instance.avatarDict[last].avatarStatus = (int)AvatarItem.AvatarItemStatus.Unlocked;
            last = current.avatarId;
            // The refresh also updates LastSelectedAvatarId through the new Selected cell.
            UpdateHeadItems();
        }
    }

}
