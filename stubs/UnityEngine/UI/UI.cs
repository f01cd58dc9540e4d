// Stand-in for the Unity engine (UnityEngine.UI): UI components. Plain replacement: values are kept, nothing is drawn or laid out.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    // A click invokes onClick while the button is active, enabled and interactable.
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Listeners added at run time are not copied by Instantiate.
        [NonSerialized]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
                m_OnClick.Invoke();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    public class ToggleGroup : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
