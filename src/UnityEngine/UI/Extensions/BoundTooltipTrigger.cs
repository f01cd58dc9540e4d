/*
 * Shows the shared tooltip with this trigger's text when the pointer enters or the object is
 * selected, and hides it on pointer exit or deselect. Every trigger drives the same
 * BoundTooltipItem, so leaving any trigger hides whatever tooltip is showing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Bound Tooltip/Tooltip Trigger")]
    public class BoundTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Sets the text for the Tooltip
        /// </summary>
        public string text;

        /// <summary>
        /// Calls StartHover using the pointer position
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Pointer events carry a 2D screen position, so z is filled with 0 before it becomes
            // the tooltip's position.
            StartHover(new Vector3(eventData.position.x, eventData.position.y, 0));
        }

        /// <summary>
        /// Calls StartHover using the selected object position
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSelect(BaseEventData eventData)
        {
            // Selection has no pointer, as with keyboard or gamepad navigation, so the trigger's
            // own world position anchors the tooltip.
            StartHover(transform.position);
        }

        /// <summary>
        /// Calls StopHover on pointer exit
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            StopHover();
        }

        /// <summary>
        /// Calls StopHover on deselect
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDeselect(BaseEventData eventData)
        {
            StopHover();
        }

        /// <summary>
        /// Used by EventTrigger's PointerEnter and Select events
        /// </summary>
        /// <param name="position"></param>
        void StartHover(Vector3 position)
        {
            // This throws if no BoundTooltipItem exists in the scene, since Instance then returns
            // null.
            BoundTooltipItem.Instance.ShowTooltip(this.text, position);
        }

        /// <summary>
        /// Used by EventTrigger's PointerExit and Deselect events
        /// </summary>
        void StopHover()
        {
            BoundTooltipItem.Instance.HideTooltip();
        }
    }
}
