/*
 * One palette entry with a title, icon, toggle and count badge; EditorController lowers Count as
 * pieces are placed and raises it as they are removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorUIItem : MonoBehaviour
{
    public Text titleLabel;
    public Image iconImage;
    public Text countLabel;
    public Toggle toggle;

    int _count;
    public int Count
    {
        get
        {
            return _count;
        }
        set
        {
            // Zero hides the badge and counts above 99 read "99+". Negative counts, where more
            // were placed than allotted, turn red.
            _count = value;
            countLabel.transform.parent.gameObject.SetActive(Count != 0);
            countLabel.text = Count.ToString();
            countLabel.color = Color.black;
            if (Count > 99)
            {
                countLabel.text = "99+";
            }
            else if (Count < 0)
            {
                countLabel.color = Color.red;
            }
        }
    }

    public void IncreaseCount()
    {
        Count++;
    }

    public void MinusCount()
    {
        Count--;
    }
}
