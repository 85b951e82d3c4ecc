// Stand-in for the Unity engine's UI and EventSystems components. Not Unity: plain components that
// hold the state the game sets and reads; nothing is drawn.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current
        {
            get { return Object.FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled); }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        /// <summary>
        /// Holds the event system passed to the constructor; in Unity this property is the system's
        /// current BaseInputModule instead.
        /// </summary>
        public EventSystem currentInputModule { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] Type m_Type;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        /// <summary>
        /// Copies the sprite rect size as it is; Unity divides it by the image's pixelsPerUnit and
        /// also sets anchorMax to anchorMin.
        /// </summary>
        public void SetNativeSize() { if (m_Sprite) rectTransform.sizeDelta = m_Sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A click, as the event system delivers it to an active, interactable button.
        public void Press()
        {
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Here a grouped toggle can always be set off; in Unity, if its group disallows
                // switch-off and no other toggle in it is on, it stays on.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group)
                    foreach (Toggle other in Object.FindObjectsOfType<Toggle>())
                        if (other != this && other.m_Group == m_Group) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        // A click: a toggle in a group that does not allow switching off stays on.
        public void Press()
        {
            if (!IsActive() || !interactable) return;
            if (m_IsOn && m_Group && !m_Group.allowSwitchOff) return;
            isOn = !m_IsOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }

    public class LayoutElement : UIBehaviour { }

    public class CanvasScaler : UIBehaviour { }


}
