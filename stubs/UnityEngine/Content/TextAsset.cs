// Stand-in for UnityEngine's TextAsset: a text asset's content as text and as bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;
        private readonly byte[] m_Bytes;

        internal TextAsset(string content)
        {
            m_Text = content;
            m_Bytes = Encoding.UTF8.GetBytes(content);
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }
}
