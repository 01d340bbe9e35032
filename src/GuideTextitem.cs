/*
 * Shows a text guide step: writes the content into the first child Text, even an inactive one,
 * turns literal backslash-n into line breaks, then activates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideTextitem : GuideBaseItem
{
    public void show(string content)
    {
        Text textContent = transform.GetComponentInChildren<Text>(true);
        textContent.text = content.Replace("\\n", "\n");
        transform.gameObject.SetActive(true);
    }
}
