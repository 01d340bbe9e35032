/*
 * Drives a scrollable section picker whose selection is stepped by previous/next buttons and shown
 * as "n / total" text. Awake wires the two buttons, and Start builds one cell record per slot in
 * count, attaches a context and selects the first cell. Each button click goes through SelectCell,
 * which ignores indexes outside the list before asking the scroll view to move. Selection changes
 * come back through the context's callback to refresh the label.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace FancyScrollView{
    public class SectionScene : MonoBehaviour{
        [SerializeField]
        SectionScrollView scrollView = null;

        [SerializeField]
        Button prevCellButton = null;

        [SerializeField]
        Button nextCellButton = null;

        [SerializeField]
        Text selectedItemInfo = null;

        [SerializeField]
        int count;

        /// <summary>
        /// Built in Start with one entry per count; its Count is the upper bound SelectCell checks.
        /// </summary>
        List<SectionCellDto> cellData;
        /// <summary>
        /// Holds the current SelectedIndex that the buttons step from, plus the callback the scroll
        /// view fires on selection changes.
        /// </summary>
        SectionScrollViewContext context;

        void HandlePrevButton(){
            SelectCell(context.SelectedIndex - 1);
        }
        void HandleNextButton(){
            SelectCell(context.SelectedIndex + 1);
        }

        void HandleShopButton(){
            telteNia.GameSceneManager.LoadScene("shop", null);
        }

        /// <summary>
        /// Out-of-range indexes are dropped silently, so with count 5 and index 4, pressing next
        /// asks for 5 and nothing moves.
        /// </summary>
        void SelectCell(int index){
            if(index < 0 || index >= cellData.Count){
                return;
            }
            scrollView.UpdateSelection(index);
        }

        void HandleSelectedIndexChanged(int index){
            // The label is one-based: index 4 of count 5 shows "5 / 5".
            selectedItemInfo.text = string.Format("{0} / {1}", index + 1, count);
        }

        void Awake(){
            prevCellButton.onClick.AddListener(HandlePrevButton);
            nextCellButton.onClick.AddListener(HandleNextButton);
        }

        void Start(){
            // Labels run from "1" to count, so count 0 yields an empty list.
            cellData = Enumerable.Range(0, count)
                .Select(i => new SectionCellDto { Message = (i + 1).ToString() })
                .ToList();
            
            context = new SectionScrollViewContext{
                OnSelectedIndexChanged = HandleSelectedIndexChanged,
            };

            // Set before UpdateData so the first UpdateSelection call targets cell 0.
            context.SelectedIndex = 0;

            scrollView.UpdateData(cellData, context);
            scrollView.UpdateSelection(context.SelectedIndex);
        }
    }
}
