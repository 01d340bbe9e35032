/*
 * Counts clicks and resets the count every twelfth click; at that point, if no flag exists yet, it
 * spawns the flag prefab under this object and shows a toast.
 */
using UnityEngine;

public class EasterEgg1 : MonoBehaviour
{
    int clickCount = 0;
    int totalCount = 12;
    public GameObject flagPrefab;
    GameObject flag;

    // Start is called before the first frame update
    void Start()
    {
        clickCount = 0;
    }

    public void HandlerClick() {
        clickCount++;
        if (clickCount >= totalCount) {
            if (flag == null) {
                flag = Instantiate(flagPrefab, this.transform);
                AlertViewManager.ShowToast(" : ) ");
            }

            clickCount = 0;
        }
    }
}
