/*
 * Fills one shop entry for a coin or gem product from an ItemModel and wires its button to a
 * caller's callback. Awake builds the icon lookup that Init reads, so Init relies on Awake having
 * run first. Init picks its sprites and sale label from the product type and the list position,
 * and a click hands back this item, its model and its type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PayItem : MonoBehaviour
{
    public enum PayItemType
    {
        Coin,
        Gem
    }

    public Sprite[] bgImages;
    public Sprite[] valueImages;
    public Sprite[] priceImages;
    public Sprite[] allIcons;
    private Dictionary<string, Sprite> allIconDictionary;
    public Image bgImage;
    public Text titleLabel;
    public Image iconImage;
    public Text valueLabel;
    public Image valueImage;
    public Text priceLabel;
    public Image priceImage;
    public Button button;
    public Text saleText;
    private string[] coinsSale = new string[] { "", "5%", "10%", "15%", "30%" };
    /// <summary>
    /// Indexed by the list position passed to Init, so only positions 0 to 4 are valid. An empty
    /// entry means no sale badge.
    /// </summary>
    private string[] gemsSale = new string[]  { "", "20%", "25%", "37%", "50%" };

    void Awake()
    {
        allIconDictionary = LevelResourceManager.CreateDictionary(allIcons);
    }
    public void Init(int index,ItemModel model,PayItemType type,System.Action<PayItem, ItemModel, PayItemType> buttonOnClick)
    {
        titleLabel.text = model.itemName;
        // The dictionary indexer throws KeyNotFoundException if model.img has no matching icon.
        iconImage.sprite = allIconDictionary[model.img];
        valueLabel.text = model.itemValue;
        priceLabel.text = model.priceValue.ToString();

        valueImage.sprite = type == PayItemType.Coin ? valueImages[0] : valueImages[1];
        // Gem takes index 0 here and Coin takes index 1, unlike the value and background sprites;
        // Gem then hides this image anyway.
        priceImage.sprite = type == PayItemType.Gem ? priceImages[0] : priceImages[1];
        bgImage.sprite = type == PayItemType.Coin ? bgImages[0] : bgImages[1];

        saleText.text = type == PayItemType.Coin ? coinsSale[index] : gemsSale[index];
        if (saleText.text.Length == 0) {
            // Hides the badge's parent object, and Init never shows it again.
            saleText.transform.parent.gameObject.SetActive(false);
        }

        if (type == PayItemType.Gem)
        {
            priceImage.gameObject.SetActive(false);
            // Gem prices show a ¥ prefix in place of the price image.
            priceLabel.text = "¥" + model.priceValue.ToString();
        }
        // Each Init call adds another listener.
        button.onClick.AddListener(() => {
            buttonOnClick(this, model, type);
        });
    }

}
