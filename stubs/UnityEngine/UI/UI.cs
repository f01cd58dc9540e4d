// Stand-in for the Unity engine (UnityEngine.UI): UI components. Plain replacement: values are kept, nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour
    {
    }

    /// <summary>
    /// This Button has no onClick event, unlike Unity's Button, so nothing can listen for its
    /// clicks.
    /// </summary>
    public class Button : Selectable
    {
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
