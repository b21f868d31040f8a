// Stand-in for TextMesh Pro's input field. A click selects it (onSelect) and gives it the keyboard
// focus; the host's typing (StandIn.Keyboard.Type) goes into the focused field; Enter ends the edit
// (onEndEdit, in the frame Input.GetKeyDown reports Enter) and releases the selection (onDeselect);
// clicking another input field moves the focus there.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour, IPointerClickHandler
    {
        private static TMP_InputField s_Focused;

        [SerializeField]
        private string m_Text = "";

        public UnityEvent<string> onSelect = new UnityEvent<string>();
        public UnityEvent<string> onDeselect = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public bool isFocused => s_Focused == this;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isFocused)
            {
                return;
            }
            if (s_Focused)
            {
                s_Focused.ReleaseSelection();
            }
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public void ActivateInputField() => s_Focused = this;

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                s_Focused = null;
                onEndEdit.Invoke(m_Text);
            }
        }

        private void ReleaseSelection()
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }

        private void Update()
        {
            if (isFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                ReleaseSelection();
            }
        }

        /// <summary>Text typed on the keyboard goes into the focused field; false when none is focused.</summary>
        internal static bool TypeIntoFocused(string typed)
        {
            if (!s_Focused || !s_Focused.isActiveAndEnabled)
            {
                return false;
            }
            s_Focused.m_Text += typed;
            return true;
        }
    }
}
