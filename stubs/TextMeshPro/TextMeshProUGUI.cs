// Stand-in for TextMesh Pro (namespace TMPro: TextMeshProUGUI). Draws nothing: it keeps its text and color,
// and shows its text to the player loop's `show` through UnityEngine.IShowable.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour, IShowable
    {
        [SerializeField]
        private string m_text = string.Empty;

        [SerializeField]
        private Color m_fontColor = Color.white;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public Color color
        {
            get { return m_fontColor; }
            set { m_fontColor = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public string ShowText => text;
    }
}
