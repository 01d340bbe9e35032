/*
 * Holds the UI parts of one prize row in the draw results.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
    public Text itemName;
    public Text count;
    public Image Image;
    public Image tokenImage;
    public GameObject item;
}
