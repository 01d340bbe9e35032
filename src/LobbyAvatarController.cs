/*
 * Builds a lookup from number to avatar sprite at Start by parsing each serialized sprite's name
 * as an integer. A repeated number keeps the first sprite, and the lookup is dropped on destroy.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大厅界面头像控制
/// </summary>
public class LobbyAvatarController : MonoBehaviour
{
    [SerializeField]
    private Sprite[] AvatarSpriteList;

    public Dictionary<int, Sprite> AvatarSpriteDict;

    // Start is called before the first frame update
    void Start()
    {
        AvatarSpriteDict = new Dictionary<int, Sprite>();
        foreach (var item in AvatarSpriteList)
        {
            if (!AvatarSpriteDict.ContainsKey(int.Parse(item.name)))
            {
                AvatarSpriteDict.Add(int.Parse(item.name), item);
            }
        }
    }

    private void OnDestroy()
    {
        AvatarSpriteDict = null;
    }
}
