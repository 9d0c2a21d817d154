// Stand-in for the Unity engine's UI Dropdown (UnityEngine.UI): it holds its option strings and
// shows the selected one (the first) on captionText.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [SerializeField] private Text m_CaptionText;
        private List<string> m_Options = new List<string>();

        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            ShowValue();
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
            ShowValue();
        }

        private void ShowValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Options.Count > 0 ? m_Options[0] : string.Empty;
        }
    }
}
