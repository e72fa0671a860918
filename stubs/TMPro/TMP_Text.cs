// Stand-in for TextMeshPro's text components (no TMP here): they hold the text they are given.
// TMP_Text is concrete here so [RequireComponent(typeof(TMP_Text))] can add one.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] protected string m_text;
        [SerializeField] protected Color m_fontColor = Color.white;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public Color color
        {
            get => m_fontColor;
            set => m_fontColor = value;
        }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
