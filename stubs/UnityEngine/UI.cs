// Stand-in for the Unity engine: the canvas classes of UnityEngine and the UI controls of UnityEngine.UI.
// Nothing is drawn or laid out; controls keep their values and fire their events for real (Button.onClick
// on a click, Toggle/Scrollbar/ScrollRect onValueChanged when their value changes).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public int top { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Unity projects the screen point through the camera onto the rectangle's plane and
        /// returns false when the ray misses it. This stub ignores the camera, reads the screen
        /// point as a world point, and always returns true.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual void SetVerticesDirty() { }
    }

    public static class GraphicRegistry
    {
        public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic) { }
    }

    public class Image : Graphic, ICanvasRaycastFilter
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool fillClockwise { get; set; } = true;
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return true; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Selectable : UIBehaviour
    {
        bool interactableFlag = true;

        public bool interactable { get { return interactableFlag; } set { interactableFlag = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        public virtual bool IsInteractable()
        {
            if (!interactableFlag) return false;
            foreach (var group in GetComponentsInParent<CanvasGroup>())
            {
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool isOnValue;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get { return isOnValue; } set { if (isOnValue == value) return; isOnValue = value; onValueChanged.Invoke(value); } }

        /// <summary>
        /// Unity's Toggle ignores clicks that are not from the left button. This stub flips on any
        /// button, and on a null eventData.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        float valueField;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public float value
        {
            get { return wholeNumbers ? Mathf.Round(valueField) : valueField; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                valueField = v;
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float valueField;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value { get { return valueField; } set { float v = Mathf.Clamp01(value); if (valueField == v) return; valueField = v; onValueChanged.Invoke(v); } }
    }

    public class InputField : Selectable
    {
        string textValue = "";

        public bool wasCanceled { get; private set; }
        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        /// <summary>
        /// In Unity this starts editing and can open the on-screen keyboard. Here it does nothing.
        /// </summary>
        public void ActivateInputField() { }
        public override void Select() { base.Select(); }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 normalizedPositionValue;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Unity moves the content to match and raises onValueChanged from LateUpdate when the
        /// content has moved. Here the content is not touched, and the event fires straight from
        /// the setter, only when the value differs.
        /// </summary>
        public Vector2 normalizedPosition { get { return normalizedPositionValue; } set { if (normalizedPositionValue == value) return; normalizedPositionValue = value; onValueChanged.Invoke(value); } }
        public float verticalNormalizedPosition { get { return normalizedPositionValue.y; } set { normalizedPosition = new Vector2(normalizedPositionValue.x, value); } }

        public virtual void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        protected virtual void LateUpdate() { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
