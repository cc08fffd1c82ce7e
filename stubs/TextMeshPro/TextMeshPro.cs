// Stand-in for TextMesh Pro (TMPro): text components that keep their text and colour and count the characters of their text.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : MonoBehaviour
    {
        string m_text = "";
        Color m_color = Color.white;
        float m_fontSizeMax = 72;
        int m_maxVisibleCharacters = 99999;
        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) { m_text = sourceText; }
        public Color color { get => m_color; set => m_color = value; }
        public float alpha { get => m_color.a; set => m_color.a = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public TMP_TextInfo textInfo => m_textInfo;

        // Regenerates the text layout: rich-text tags are markup, a <sprite> tag is one character.
        public void ForceMeshUpdate()
        {
            int count = 0;
            string s = m_text ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                int end = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (end < 0) { count++; continue; }
                if (string.Compare(s, i + 1, "sprite", 0, 6, System.StringComparison.OrdinalIgnoreCase) == 0) count++;
                i = end;
            }
            m_textInfo.characterCount = count;
        }
    }

    public class TextMeshPro : TMP_Text { }
}
