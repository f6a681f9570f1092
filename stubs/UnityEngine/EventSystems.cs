// Stand-in for Unity's UnityEngine.EventSystems: the pointer event data and handler interfaces. There is no
// raycasting: the player loop (PlayerLoop.cs) delivers taps and drags to the object named by a handle, up its
// parent chain, as the EventSystem would for a pointer over that object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem standIn;
        // The first active EventSystem in the scenes, else a stand-in one kept out of every scene.
        public static EventSystem current
        {
            get
            {
                EventSystem es = FindObjectOfType<EventSystem>();
                if (es != null) return es;
                if (standIn == null) standIn = Engine.NewPrefab("EventSystem").AddComponent<EventSystem>();
                return standIn;
            }
            set { }
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
    }
}
