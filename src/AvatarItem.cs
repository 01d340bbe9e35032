/*
 * Renders one avatar cell in the selection grid from its model's avatarStatus and reports clicks
 * back to AvatarSelectViewController. A click stores the cell's model as the static current choice
 * and asks the controller to refresh every cell. Each cell's UpdateUI then reads that shared
 * static state to decide whether it is highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarItem : MonoBehaviour
{
    public AvatarItemModel data;
    public Image headImage;
    public Image skinHeadBackGroundImage;
    public Sprite HighLightBGImage;
    public Sprite NormalBGImage;
    public GameObject selet_icon;
    public Button button;

    public void Init(AvatarItemModel h)
    {
        data = h;
        InitUI();
    }

    public void InitUI()
    {
        UpdateUI();
    }

    /// <summary>
    ///     刷新
    /// </summary>
    public void UpdateUI()
    {
        // Defaults are restored first because UpdateUI reruns on every refresh; without this a
        // cell would keep the marker or highlight sprite from an earlier state.
        selet_icon.SetActive(false);
        skinHeadBackGroundImage.sprite = NormalBGImage;
        skinHeadBackGroundImage.color = Color.white;

        switch (data.avatarStatus)
        {
            case (int)AvatarItemStatus.Selected:
                // Writes back to the controller, so after SetAvatar the refresh records the newly
                // selected id here.
                AvatarSelectViewController.LastSelectedAvatarId = data.avatarId;
                selet_icon.SetActive(true);
                break;
            case (int)AvatarItemStatus.Unlocked:
            break;
            case (int)AvatarItemStatus.Locked:
                skinHeadBackGroundImage.color = new Color(1, 1, 1, 0.4f);
                headImage.color = new Color(1, 1, 1, 0.3f);
                break;
        }

        if (AvatarSelectViewController.CurrentHeadItemModel == null)
        {
            return;
        }

        // Only the cell whose id matches the current choice gets the highlight sprite, whatever
        // its lock status.
        if (AvatarSelectViewController.CurrentHeadItemModel.avatarId == data.avatarId)
        {
            skinHeadBackGroundImage.sprite = HighLightBGImage;
        }
    }

    public void HandlerButton()
    {
        AvatarSelectViewController.CurrentHeadItemModel = data;
        AvatarSelectViewController.UpdateHeadItems();
    }

    //头像选项卡状态
    public enum AvatarItemStatus
    {
        Selected = 1,
        Unlocked = 2,
        Locked = 3,
    }
}
