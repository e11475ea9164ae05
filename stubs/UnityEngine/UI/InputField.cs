// Stand-in for UnityEngine.UI's InputField: the edited text, its line mode and caret (no keyboard here).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline,
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        private int m_CaretPosition;
        private int m_SelectAnchor;

        // Null is stored as empty; a single-line field drops line breaks.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_LineType == LineType.SingleLine)
                {
                    v = v.Replace("\r", string.Empty).Replace("\n", string.Empty);
                }
                m_Text = v;
                m_CaretPosition = System.Math.Min(m_CaretPosition, v.Length);
                m_SelectAnchor = System.Math.Min(m_SelectAnchor, v.Length);
            }
        }

        public LineType lineType
        {
            get { return m_LineType; }
            set { m_LineType = value; }
        }

        // Puts the caret after the last character; with shift the selection stretches to it.
        public void MoveTextEnd(bool shift)
        {
            m_CaretPosition = m_Text.Length;
            if (!shift)
            {
                m_SelectAnchor = m_CaretPosition;
            }
        }
    }
}
