// Stand-in for TextMeshPro's TMP_Text: a component that holds a text and its colour. Nothing is drawn;
// the host's `show` command prints the active texts.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        [SerializeField] private string m_text = string.Empty;
        public Color color = Color.white;

        public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }

        public void SetText(string sourceText) { text = sourceText; }
    }
}
