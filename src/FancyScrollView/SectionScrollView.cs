/*
 * Builds a scrolling list of section cells from section models and keeps the selected index, the
 * prev/next buttons and an "n / count" label in step with it. CreateCells maps each model to a
 * SectionCellDto and creates a context whose starting selection comes from GameManager's current
 * section. It then hands the data and context to the referenced scrollView, fills each cell's UI,
 * and wires the button and scroll-controller callbacks. Each change of selection goes through the
 * context's SelectedIndex setter, which calls HandleSelectedIndexChanged only when the value
 * differs. When the controller reports a settled item, the prev button is hidden on the first
 * index and the next button on the last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FancyScrollView;
using UnityEngine.UI;
namespace FancyScrollView
{
    public class SectionScrollView : FancyScrollView<SectionCellDto, SectionScrollViewContext>
    {
        [SerializeField] ScrollPositionController scrollPositionController;
        [SerializeField] SectionScrollView scrollView;
        [SerializeField] Button prevCellButton;
        [SerializeField] Button nextCellButton;
        [SerializeField] Button shopButton;
        [SerializeField] Text selectedItemInfo;
        /// <summary>
        /// Used only as the denominator of the selection label; it is not taken from the data here.
        /// </summary>
        [SerializeField] int count = 0;
        /// <summary>
        /// Seconds passed to ScrollTo whenever the selection moves.
        /// </summary>
        [SerializeField] float scrollToDuration = 0.4f;
        [SerializeField] List<GameObject> cellObjects = new List<GameObject>();
        List<SectionCellDto> _cellData;
        SectionScrollViewContext _context;

        /// <summary>
        /// Values match the numeric model states; Enum.GetName turns a state such as 2 into
        /// "isOpened", and a value outside 1–3 gives null.
        /// </summary>
        enum SectionCellState
        {
            isLocked = 1,
            isOpened = 2,
            isFinished = 3,
        }

        /// <summary>
        /// Prev and next step by one from the current selection, and SelectCell discards
        /// out-of-range results, so the ends don't wrap.
        /// </summary>
        void HandlePrevButton() => SelectCell(_context.SelectedIndex - 1);
        void HandleNextButton() => SelectCell(_context.SelectedIndex + 1);
        void HandleShopButton() {
 telteNia.GameSceneManager.LoadScene("shop", null); 
 }

        public void SelectCell(int index)
        {
            // With 5 cells, indexes -1 and 5 are ignored, and indexes 0–4 are scrolled to.
            if (0 <= index && index < cellData.Count)
            {
                scrollView.UpdateSelection(index);
            }
        }

        void HandleSelectedIndexChanged(int index)
        {
            // The label is one-based: index 0 with count 5 shows "1 / 5".
            selectedItemInfo.text = $"{index + 1} / {count}";
        }

        public void CreateCells(List<SectionDataModel> sData)
        {

            // One DTO per model, copied position by position, so cellData[i] describes sData[i].
            cellData = Enumerable.Range(0, sData.Count)
                .Select(i => new SectionCellDto
                {   id = sData[i].id,
                    Message = System.Enum.GetName(typeof(SectionCellState), sData[i].state),
                    state = sData[i].state,
                    name = sData[i].name,
                    passStar = sData[i].passStar,

                })
                .ToList();
                
                // The handler is attached before SelectedIndex is set, so the first assignment
                // (away from -1) already updates the label; currentSection is one-based, so
                // section 3 selects index 2.
                _context = new SectionScrollViewContext();
                _context.OnSelectedIndexChanged = HandleSelectedIndexChanged;
                _context.SelectedIndex = SingletonTemplate<GameManager>.Instance.currentSection-1;
                // UpdateData gives the controller the data count before UpdateSelection scrolls to
                // the index.
                scrollView.UpdateData(cellData, _context);
                scrollView.UpdateSelection(_context.SelectedIndex);
                // Cell i receives cellData[i], so cells must hold at least sData.Count entries.
                for (int i = 0; i < sData.Count; i++)
                {
                    cells[i].UpdateUI(cellData[i]);
                }


            // Callbacks are registered only after data and selection are in place.
            HandleAllButton();
        }

        void HandleAllButton()
        {
            prevCellButton.onClick.AddListener(HandlePrevButton);
            nextCellButton.onClick.AddListener(HandleNextButton);
            shopButton.onClick.AddListener(HandleShopButton);
            scrollPositionController.OnUpdatePosition(UpdatePosition);
            scrollPositionController.OnItemSelected(HandleItemSelected);
        }
        /// <summary>
        /// The press callback is stored in the context so cells can forward presses here, and the
        /// data count reaches the controller before the contents refresh.
        /// </summary>
        public void UpdateData(List<SectionCellDto> data, SectionScrollViewContext context)
        {
            context.OnPressedCell = OnPressedCell;

            SetContext(context);

            _cellData = data;

            scrollPositionController.SetDataCount(_cellData.Count);
            UpdateContents();
        }



        public void UpdateSelection(int selectedCellIndex)
        {
            // The scroll starts first; setting the context index then fires the label handler if
            // the index changed.
            scrollPositionController.ScrollTo(selectedCellIndex, scrollToDuration);
            context.SelectedIndex = selectedCellIndex;
            UpdateContents();
        }

        /// <summary>
        /// Both buttons are shown first and then hidden at the ends: index 0 hides prev, index 4 of
        /// 5 hides next, and a single cell hides both.
        /// </summary>
        void HandleItemSelected(int selectedItemIndex)
        {
            context.SelectedIndex = selectedItemIndex;
            UpdateContents();
            prevCellButton.gameObject.SetActive(true);
            nextCellButton.gameObject.SetActive(true);
            if ((selectedItemIndex - 1) < 0)
            {
                prevCellButton.gameObject.SetActive(false);
            }
            if ((selectedItemIndex + 1) >= cellData.Count)
            {
                nextCellButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Pressing a cell selects its own data index.
        /// </summary>
        void OnPressedCell(SectionScrollViewCell cell)
        {
                UpdateSelection(cell.DataIndex);
        }
    }
}
