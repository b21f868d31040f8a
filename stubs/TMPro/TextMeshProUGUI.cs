// Stand-in for TextMesh Pro's UI text: the text and colour a label shows (nothing is rendered).
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        [SerializeField]
        private string m_text = "";

        public Color color = Color.white;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }
    }
}
