/*
 * Shows one section cell in the scroll list: the background sprite, name, number, lock text and
 * star progress. It also animates the cell's place in the scroll by sampling the "scroll" animator
 * state. UpdateUI fills the visuals from a DTO and records the cell's id and state. UpdateContent
 * then dims the cell when it isn't the context's selected index or when it is locked. A press on
 * an unselected cell asks MenuController to select it, and a press on the selected cell stores the
 * section in GameManager and loads the map scene after 0.3 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FancyScrollView;
using System.Collections.Generic;
namespace FancyScrollView
{
    public class SectionScrollViewCell : FancyScrollViewCell<SectionCellDto, SectionScrollViewContext>
    {
        static class AnimatorHash
        {
            /// <summary>
            /// The hash is computed once, so Play doesn't hash the name on every position update.
            /// </summary>
            public static readonly int Scroll = Animator.StringToHash("scroll");
        }
        /// <summary>
        /// Values match the integer state carried in SectionCellDto.
        /// </summary>
        public enum SectionState
        {
            Locked = 1,
            Opened = 2,
            Finished = 3,
        }
        [SerializeField] Animator animator = null;
        [SerializeField] Text message = null;
        [SerializeField] Image image = null;
        [SerializeField] Image BGIMG = null;
        [SerializeField] Image LockIMG = null;
        [SerializeField] Button button = null;
        [SerializeField] Text nameText = null;
        [SerializeField] GameObject lockText = null;
        [SerializeField] Text right_text = null;
        [SerializeField] Text left_text = null;
        [SerializeField] GameObject starWrap;
        [SerializeField] Text SerialNum;
        /// <summary>
        /// Indexed by id - 1, so section id 1 uses SectionIMG[0].
        /// </summary>
        public Sprite[] SectionIMG;
        SectionScrollViewContext context;
        string modelState;
        int id;
        int state;
        /// <summary>
        /// Last applied position, kept so OnEnable can replay it.
        /// </summary>
        float currentPosition = 0;

        void Start()
        {
            // Stretches the cell over its parent with no offset before the first position is
            // applied.
            var rectTransform = transform as RectTransform;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
            UpdatePosition(0);

            button.onClick.AddListener(OnPressedCell);
        }
        public override void SetContext(SectionScrollViewContext context)
        {
            this.context = context;
        }

        public override void UpdateContent(SectionCellDto itemData)
        {

            if (context != null)
            {

                // DataIndex is the cell's place in the data list, compared with the shared
                // selection.
                var isSelected = context.SelectedIndex == DataIndex;

                // Alpha 100 of 255 dims unselected cells; the selected cell is fully opaque.
                image.color = isSelected
                    ? new Color32(255, 255, 255, 255)
                    : new Color32(255, 255, 255, 100);

                BGIMG.color = isSelected
                    ? new Color32(255, 255, 255, 255)
                    : new Color32(255, 255, 255, 100);

                // state comes from the last UpdateUI call, so a locked cell stays dimmed even when
                // selected.
                if (state == (int)SectionState.Locked)
                {
                    BGIMG.color = new Color32(255, 255, 255, 100);
                }
            }
        }

        public override void UpdateUI(SectionCellDto itemData)
        {
            
            // Section ids are one-based, so id 4 uses sprite index 3.
            BGIMG.sprite = SectionIMG[itemData.id-1];
            string sectionName = itemData.name;
            switch (itemData.state)
            {

                case (int)SectionState.Locked:
                    button.interactable = false;
                    LockIMG.enabled = true;
                    lockText.SetActive(true);
                    // Stars still needed = the section's passStar from SectionManager (looked up
                    // by id - 1) minus ownStars; for example, 30 and 12 give "Need 18 to unlock"
                    // in English, which replaces the default text.
                    int leftStar =SingletonTemplate<SectionManager>.Instance.SectionIndex[itemData.id-1].passStar- SingletonTemplate<SectionManager>.Instance.ownStars;
                    left_text.text = "还需要"+ leftStar;
                    right_text.text = "解锁";
                    if (SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.English){
                        left_text.text = "Need "+leftStar;
                        right_text.text = "to unlock";
                    }
                    
                    starWrap.SetActive(false);
                    break;
                case (int)SectionState.Opened:
                    button.interactable = true;
                    LockIMG.enabled = false;
                    lockText.SetActive(false);
                    starWrap.SetActive(true);
                    break;
                case (int)SectionState.Finished:
                    button.interactable = true;
                    LockIMG.enabled = false;
                    lockText.SetActive(false);
                    starWrap.SetActive(true);                    
                    break;
            }
                // These stored values are what UpdateContent and OnPressedCell read later.
                state = itemData.state;
                id = itemData.id;
                nameText.text = sectionName;
                SerialNum.text = itemData.id.ToString();
                starWrap.GetComponent<StarWrap>().Init(id);        
        }
        public override void UpdatePosition(float position)
        {
            currentPosition = position;
            // Layer -1 with normalized time = position, then speed 0, freezes the pose so only
            // scroll position moves it.
            animator.Play(AnimatorHash.Scroll, -1, position);
            animator.speed = 0;
        }

        void OnEnable()
        {
            UpdatePosition(currentPosition);
        }

        void OnPressedCell()
        {
            // The first press on a cell selects it through MenuController with index id - 1; a
            // press on the already selected cell opens its map.
            if (context.SelectedIndex !=this.DataIndex)
            {
                GameObject.Find("MenuController").GetComponent<MenuController>().HandleUpdateSectionIndex(id-1);
            }else{
            SingletonTemplate<GameManager>.Instance.currentSection = id;
            StartCoroutine(WaitAndLoadMap(0.3f));
            }
        }
        /// <summary>
        /// Waits the given seconds before switching scenes.
        /// </summary>
        IEnumerator WaitAndLoadMap(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            telteNia.GameSceneManager.LoadScene("map", null);
        }
    }

}
