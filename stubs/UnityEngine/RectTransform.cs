// Stand-in for UnityEngine.RectTransform: a UI object's Transform with anchors, offsets and size
// (pivot at the centre); rect is the size within the parent's rect.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero;
                var w = sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x;
                var h = sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y;
                return new Rect(-w / 2, -h / 2, w, h);
            }
        }

        public Vector2 anchoredPosition
        {
            // Equal to localPosition here; in Unity the two differ unless the anchors' reference
            // point sits at the parent's pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        public Vector2 offsetMin
        {
            get => (Vector2)localPosition - sizeDelta * 0.5f;
            set
            {
                var max = offsetMax;
                sizeDelta = max - value;
                localPosition = new Vector3((max.x + value.x) / 2, (max.y + value.y) / 2, localPosition.z);
            }
        }

        public Vector2 offsetMax
        {
            get => (Vector2)localPosition + sizeDelta * 0.5f;
            set
            {
                var min = offsetMin;
                sizeDelta = value - min;
                localPosition = new Vector3((min.x + value.x) / 2, (min.y + value.y) / 2, localPosition.z);
            }
        }
    }
}
