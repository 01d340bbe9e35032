/*
 * Loads the item catalogue from Config/item.json into an array and an id-keyed dictionary.
 * ItemModel gives each item's name in the selected language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using telteNia;


[Serializable]
public class ItemModel
{
    public int itemId, priceValue, priceType, quantity, status;
    public string nameCH, nameEN;
    public string img, itemType, itemValue;

    public string itemName
    {
        get
        {
            return SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? nameCH : nameEN;
        }
    }
}


public class ItemManager : SingletonTemplate<ItemManager>
{

    public ItemModel[] items;

    public Dictionary<int, ItemModel> itemsDict;

    public IEnumerator LoadData(Action<ItemModel[]> Complete = null)
    {
        // Complete runs before InitData, so a callback that reads itemsDict sees the dictionary
        // from an earlier load, or null on the first load.
        yield return StartCoroutine(Helper.LoadFile("Config/item.json", (json) =>
        {
            this.items = JsonHelper.getJsonArray<ItemModel>(json);
            if (Complete != null)
            {
                Complete(this.items);
            }
            InitData(this.items);
        }));
    }

    public void InitData(ItemModel[] items)
    {
        itemsDict = new Dictionary<int, ItemModel>();
        for (int i = 0; i < items.Length; i++)
        {
            // When ids repeat, the first item keeps the entry and later ones are skipped.
            if (!itemsDict.ContainsKey(items[i].itemId))
            {
                itemsDict.Add(items[i].itemId, items[i]);
            }
        }
    }
}
