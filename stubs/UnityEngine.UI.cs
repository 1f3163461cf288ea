// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): components that
// hold what is set and draw nothing; Button.onClick runs its listeners when the host clicks it.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Outline : Behaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Slider : Behaviour
    {
        public float value;
        public float maxValue = 1f;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public Vector2 velocity;
        public void StopMovement() { velocity = Vector2.zero; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }

    /// <summary>No renderer stands behind the UI here, so no raycast finds a UI element.</summary>
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }
}
