// Stand-in for the game engine's UnityEngine.UI.Dropdown: a list of options and the chosen index; a new
// value is clamped to the options, shown in the caption, and fires onValueChanged. The pop-up list is
// not built.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options;
        [SerializeField] DropdownEvent m_OnValueChanged;

        // Each dropdown has its own list (an Instantiate clone gets a copy, as the engine serializes it).
        public List<OptionData> options
        {
            get { return Owned.Get(this, ref m_Options, old => old == null ? new List<OptionData>() : new List<OptionData>(old)); }
            set { m_Options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return Owned.Get(this, ref m_OnValueChanged, old => new DropdownEvent()); }
            set { m_OnValueChanged = value; }
        }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        void Set(int input, bool sendCallback)
        {
            int v = Mathf.Clamp(input, 0, options.Count - 1);
            // With no options, the value is set to 0 here, and the change fires onValueChanged if
            // the old value was not 0. In the engine, a Dropdown with an empty list leaves its
            // value unchanged.
            if (options.Count == 0)
            {
                v = 0;
            }
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            List<OptionData> list = options;
            OptionData data = m_Value >= 0 && m_Value < list.Count ? list[m_Value] : null;
            if (m_CaptionText != null)
            {
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
            }
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data != null ? data.image : null;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string text in newOptions)
            {
                options.Add(new OptionData(text));
            }
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> newOptions)
        {
            foreach (Sprite image in newOptions)
            {
                options.Add(new OptionData(image));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
