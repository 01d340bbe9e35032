/*
 * Shows a section's star progress as a slider and "own/max" text, or shows a finished image once
 * the stars reach the maximum.
 */
using UnityEngine;
using UnityEngine.UI;
public class StarWrap : MonoBehaviour
{
    public Slider starWrap;
    public Text starText;
    public GameObject FinishedIMG;
    int allStars;
    public void Init(int id)
    {
        starText.enabled = true;
        FinishedIMG.SetActive(false);
        allStars = SingletonTemplate<SectionManager>.Instance.ownStars;
        starWrap.maxValue = SingletonTemplate<SectionManager>.Instance.SectionIndex[id].maxStar;
        if (allStars == 0){
            starWrap.value = 0;
        }
        // The value comes from the section's ownStar: 7 of 10 shows "7/10", while 10 or more hides
        // the text and shows FinishedIMG.
        starWrap.value = SingletonTemplate<SectionManager>.Instance.SectionIndex[id].ownStar;
        if (starWrap.value >=  SingletonTemplate<SectionManager>.Instance.SectionIndex[id].maxStar)
        {
            starText.enabled = false;
            FinishedIMG.SetActive(true);
        }else{
        starText.text = starWrap.value + "/" + SingletonTemplate<SectionManager>.Instance.SectionIndex[id].maxStar;}
    }
}
