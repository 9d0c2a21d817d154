// Stand-in for the Unity engine's UI ScrollRect (UnityEngine.UI): it holds its normalized scroll
// position (content at the top-left: horizontal 0, vertical 1); nothing is moved or laid out.
// Drags come only from a caller of OnBeginDrag/OnEndDrag.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public float horizontalNormalizedPosition { get; set; } = 0f;
        public float verticalNormalizedPosition { get; set; } = 1f;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
