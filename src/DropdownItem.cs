/*
 * Toggles a rotate block between left and right: parameters 1 shows "rotate L" and 2 shows "rotate
 * R", and an unset 0 defaults to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownItem : ToolboxItem
{
    public Dropdown dropDown;

    void Start()
    {
       dropdownInit();

        Dropdown.DropdownEvent dropdownEvent = new Dropdown.DropdownEvent();
        // A new empty event replaces onValueChanged, which drops any listeners set earlier.
        this.dropDown.onValueChanged = dropdownEvent;

        blockButton.onClick.AddListener(blockSwitch);
    }

    public void dropdownInit()
    {
        if (item.parameters == 0)
        {
            item.parameters = 1;
            nameText.text = "rotate L";
        }
    }

    public void blockSwitch()
    {
        // Toolbox copies pass the click on to HandleClick instead of toggling.
        if(toolboxPanel)
        {
            HandleClick();
        }else
        {
            if (item.blockName.StartsWith("rotate"))
            {
                if (item.parameters == 1)
                {
                    item.parameters = 2;
                    nameText.text = "rotate R";
                }
                else
                {
                    item.parameters = 1;
                    nameText.text = "rotate L";
                }
            }
        }
    }

}
