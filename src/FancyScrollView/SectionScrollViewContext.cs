/*
 * Shared state between the scroll view and its cells: the selected index plus callbacks for cell
 * presses and selection changes.
 */
using System;

namespace FancyScrollView
{
    
    public class SectionScrollViewContext
    {
        public Action<SectionScrollViewCell> OnPressedCell;
        public Action<int> OnSelectedIndexChanged;

        /// <summary>
        /// -1 means nothing selected, so the first assignment of 0 still notifies.
        /// </summary>
        int selectedIndex = -1;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                var prev = selectedIndex;
                selectedIndex = value;
                if (prev != selectedIndex) OnSelectedIndexChanged?.Invoke(selectedIndex);
            }
        }
    }
}
