// Stands in for Unity UI (UnityEngine.UI): graphics, buttons, toggles, scroll views and layout values, kept as plain state.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        [NonSerialized] Material defaultMaterial;
        public Material material => defaultMaterial ?? (defaultMaterial = new Material());
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => clicked;
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
        }
    }

    /// <summary>
    /// Unlike Unity's ToggleGroup, this one has no behaviour, so turning one toggle on never turns
    /// the others in its group off.
    /// </summary>
    public class ToggleGroup : MonoBehaviour { }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Scrollbar : Selectable { }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        [NonSerialized] OnChangeEvent changed = new OnChangeEvent();
        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChange => changed;
        public string text
        {
            get => m_Text;
            set { if (m_Text != value) { m_Text = value ?? ""; changed.Invoke(m_Text); } }
        }
        /// <summary>
        /// This does nothing here; in Unity it gives the field keyboard focus.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        [NonSerialized] ScrollRectEvent changed = new ScrollRectEvent();
        public bool horizontal = true, vertical = true;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        [SerializeField] Vector2 position;
        public ScrollRectEvent onValueChanged => changed;
        public Vector2 normalizedPosition
        {
            get => position;
            // The position is kept as set, with no content or viewport to clamp or derive it as
            // Unity does; the event fires only when the new value differs beyond Vector2's
            // tolerance.
            set { if (position != value) { position = value; changed.Invoke(value); } }
        }
        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => normalizedPosition = new Vector2(value, position.y);
        }
        public float verticalNormalizedPosition
        {
            get => position.y;
            set => normalizedPosition = new Vector2(position.x, value);
        }
    }

    public class Mask : MonoBehaviour
    {
        public bool showMaskGraphic = true;
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }
}
