// Stand-in for UnityEngine.UI.Text: holds its string; nothing is drawn. Like every UI graphic its
// object's Transform is a RectTransform.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";

        public RectTransform rectTransform => transform as RectTransform;

        private void Awake()
        {
            if (!(transform is RectTransform))
            {
                gameObject.AddComponent<RectTransform>();
            }
        }
    }
}
