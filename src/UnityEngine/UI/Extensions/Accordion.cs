/*
 * Stores the transition style and duration for a collapsible group, and the component holds these
 * settings only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Adding this component makes Unity also add a vertical layout, a toggle group and a content
    /// size fitter.
    /// </summary>
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ToggleGroup), typeof(ContentSizeFitter))]
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    public class Accordion : MonoBehaviour
    {

        [SerializeField]
        private Transition m_Transition;
        [SerializeField]
        private float m_TransitionDuration = 0.3f;

        public enum Transition
        {
            Instant,
            Tween
        }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
    }
}
