/*
 * Holds one tooltip object that triggers reach through Instance. Awake registers and hides it,
 * ShowTooltip sets its text and position and then shows it, and HideTooltip deactivates it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    //Add this script to a tooltip GameObject 
    [AddComponentMenu("UI/Extensions/Bound Tooltip/Tooltip Item")]
    public class BoundTooltipItem : MonoBehaviour
    {
        public Vector3 ToolTipOffset;
        public Text TooltipText;

        private static BoundTooltipItem instance;

        public static BoundTooltipItem Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<BoundTooltipItem>();

                return instance;
            }
        }

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        private void Awake()
        {
            instance = this;

            // Unity's bool conversion treats an unassigned Text as false, so the first Text on
            // this object or its children is used.
            if (TooltipText == false)
                TooltipText = GetComponentInChildren<Text>();

            HideTooltip();
        }

        public void ShowTooltip(string text, Vector3 pos)
        {
            if (TooltipText.text != text)
                TooltipText.text = text;

            // A pointer at (100,200,0) with an offset of (10,-20,0) puts the tooltip at
            // (110,180,0).
            transform.position = pos + ToolTipOffset;
            gameObject.SetActive(true);
        }

        public void HideTooltip()
        {
            gameObject.SetActive(false);
        }
    }
}
