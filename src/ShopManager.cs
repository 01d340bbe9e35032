/*
 * Keeps the character and skin catalogue with the player's ownership state and sends skin purchase
 * and equip requests to the backend. LoadData reads Config/newshop.json and then
 * Config/character.json. Only after both are loaded does InitIndex attach each skin to its
 * character and fill the indexes, and then UpdateLocalData applies the server's current character,
 * current skin and purchased skins. Purchased skins get status 4 and the current skin 5. The
 * current character has state 3 and the others 2. The update methods keep these flags in step with
 * GameManager's current character and skin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using telteNia;

public class ShopManager : SingletonTemplate<ShopManager>
{
    public SpritesData nShopData;

    public Dictionary<int, SpriteModel> SpriteIndex;

    public Dictionary<int, SkinModel> SkinIndex;

    public TempSkinModel[] TempSkinIndex;


    /// <summary>
    /// 置空数据
    /// </summary>
    public void Clear()
    {
        nShopData = null;
        SpriteIndex = null;
        SkinIndex = null;
        TempSkinIndex = null;
    }

    /// <summary>
    /// Every character starts at state 2. Skins come from the character.json rows whose charGroup
    /// equals a character id, so a row with no matching character never reaches SkinIndex.
    /// </summary>
    private void InitIndex()
    {
        SpriteIndex = new Dictionary<int, SpriteModel>();
        SkinIndex = new Dictionary<int, SkinModel>();

        foreach (var spriteData in nShopData.character)
        {
            spriteData.state = 2;
            foreach (TempSkinModel it in TempSkinIndex)
            {
                if (it.charGroup == spriteData.id)
                {
                    var tempSkinData = new SkinModel();

                    tempSkinData.id = it.skinId;
                    tempSkinData.name = it.nameCH;
                    tempSkinData.nameCH = it.nameCH;
                    tempSkinData.nameEN = it.nameEN;
                    tempSkinData.price = it.unlockValue;
                    tempSkinData.intro = it.descCH;
                    tempSkinData.descCH = it.descCH;
                    tempSkinData.descEN = it.descEN;
                    tempSkinData.getWay = it.unlockDescCH;
                    tempSkinData.unlockDescCH = it.unlockDescCH;
                    tempSkinData.unlockDescEN = it.unlockDescEN;
                    tempSkinData.is_useable = it.status;
                    tempSkinData.unlockType = it.unlockType;
                    tempSkinData.unlockValue = it.unlockValue;
                    tempSkinData.unlockParam = it.unlockParam;
                    spriteData.skins.Add(tempSkinData);
                    SkinIndex[it.skinId] = tempSkinData;
                }

            }
            SpriteIndex[spriteData.id] = spriteData;
        }
    }

    public IEnumerator LoadData(JsonData characterId = null, JsonData skinId = null, JsonData purchasedItem = null)
    {
        yield return StartCoroutine(Helper.LoadFile("Config/newshop.json", (json) =>
        {
            nShopData = new SpritesData();
            nShopData = JsonUtility.FromJson<SpritesData>(json);
        }));

        yield return StartCoroutine(Helper.LoadFile("Config/character.json", (skinJson) =>
        {
            TempSkinIndex = JsonHelper.getJsonArray<TempSkinModel>(skinJson);
            InitIndex();
            UpdateLocalData(characterId, skinId, purchasedItem);
        }));
    }

    public void UpdateLocalData(JsonData characterId, JsonData skinId, JsonData purchasedItem = null)
    {
        // Both ids must parse as integers, or the method throws before any state changes. An id
        // missing from the indexes shows toast 54 instead.
        int tempCharId = int.Parse(characterId.ToString());
        int tempSkinId = int.Parse(skinId.ToString());
        try
        {
            SpriteIndex[tempCharId].state = 3;
            SkinIndex[tempSkinId].status = 5;
        }
        catch
        {
            AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(54), "Canvas");
        }

        // A character's name in the config must exactly match a GameManager.Character name, or
        // Enum.Parse throws.
        // A character id missing from SpriteIndex was reported above and keeps the current one.
        if (SpriteIndex.ContainsKey(tempCharId))
        {
            SingletonTemplate<GameManager>.Instance.currentCharacter = (GameManager.Character)Enum.Parse(typeof(GameManager.Character), SpriteIndex[tempCharId].name);
        }
        SingletonTemplate<GameManager>.Instance.currentSkin = skinId.ToString();

        if (purchasedItem == null) return;

        foreach (JsonData item in purchasedItem)
        {
            // Each purchased entry is a skin id. Ids not in SkinIndex are skipped, and the skin in
            // use keeps status 5.
            int skin = int.Parse(item.ToJson());
            try
            {
                if (SkinIndex[skin].status != 5)
                {
                    SkinIndex[skin].status = 4;
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Swaps the equipped pair: the old character and skin fall back to 2 and 4, and the new ones
    /// become 3 and 5. If both ids name the same character, the later lines win and it ends at 3.
    /// </summary>
    public void UpdateSkinStateForSet(int OCharID, int OSkinID, int NCharID, int NSkinID)
    {
        SpriteIndex[OCharID].state = 2;
        SkinIndex[OSkinID].status = 4;


        SpriteIndex[NCharID].state = 3;
        SkinIndex[NSkinID].status = 5;

        SingletonTemplate<GameManager>.Instance.currentCharacter = (GameManager.Character)Enum.Parse(typeof(GameManager.Character), SpriteIndex[NCharID].name);
        SingletonTemplate<GameManager>.Instance.currentSkin = NSkinID.ToString();
    }

    /// <summary>
    /// 购买皮肤后
    /// </summary>
    public void UpdateSkinStateForBuy(int NSkinID)
    {
        SkinIndex[NSkinID].status = 4;
    }

    /// <summary>
    /// 解锁章节收获的皮肤
    /// </summary>
    public void UnlockSectionSkin()
    {
        // Posts a purchase for every unlockType 1 skin that is not already at 4 or 5 and whose
        // unlockValue is no more than the player's total stars. Its status changes only after the
        // server reports success.
        foreach (var item in SkinIndex)
        {
            if (item.Value.unlockType == 1)
            {
                if (item.Value.status == 4 || item.Value.status == 5)
                {
                    continue;
                }
                if (SingletonTemplate<SectionManager>.Instance.ownStars >= item.Value.unlockValue)
                {
                    PostBuySkin(item.Value.id, () =>
                    {
                        // Receiving skin 1101 arms the one-time skin guide that GoToSkinGuild
                        // opens.
                        if (item.Key == 1101)
                        {
                            PlayerPrefs.SetString("isPlayedGuild", "false");
                        }
                        item.Value.status = 4;
                    }, () => { });
                }
            }
        }
    }

    static Action ga;
    public void GoToSkinGuild()
    {
        // The flag is switched to "true" before loading, so skinGuild opens once each time it is
        // armed. An unset key returns an empty string and does nothing.
        if (PlayerPrefs.GetString("isPlayedGuild") == "false")

        {
            PlayerPrefs.SetString("isPlayedGuild", "true");
            GameSceneManager.LoadScene("skinGuild");
        }
    }

    /// <summary>
    /// 购买皮肤
    /// </summary>
    public void PostBuySkin(int skinId, Action succeeded, Action failed)
    {
        // The body is {"skinId": n}, posted with a loading view. The callbacks only report the
        // outcome and ignore the response text.
        var jsonData = new JsonData();
        jsonData["skinId"] = skinId;
        SingletonTemplate<HttpRequest>.Instance.POST(API.post_buy_skin, jsonData, true, text =>
        {
            Debug.Log(text);
            if (succeeded != null)
            {
                succeeded();
            }
        }, (error, message) =>
        {
            Debug.Log(error);
            if (failed != null)
            {
                failed();
            }
        });
    }

    /// <summary>
    /// 设置皮肤
    /// </summary>
    public void PostSetSkin(int characterId, int skinId, Action succeeded, Action failed)
    {
        // Same request shape as PostBuySkin, with characterId added.
        var jsonData = new JsonData();
        jsonData["characterId"] = characterId;
        jsonData["skinId"] = skinId;
        SingletonTemplate<HttpRequest>.Instance.POST(API.post_set_skin, jsonData, true, text =>
        {
            Debug.Log(text);
            if (succeeded != null)
            {
                succeeded();
            }
        }, (error, message) =>
       {
           Debug.Log(error);
           if (failed != null)
           {
               failed();
           }
       });
    }
}
