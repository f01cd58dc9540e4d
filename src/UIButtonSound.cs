/*
 * Plays a named UI sound on pointer click by handing soundName to a shared static callback, which
 * stays silent until other code assigns it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class UIButtonSound : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public static Action<string> PlayUISoundAction;
    [SerializeField]
    public bool playOnDisable = false;
    [SerializeField]
    public string soundName = "uisound";

    protected Button m_OwnerBtn;
    protected void Awake()
    {
        m_OwnerBtn = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_OwnerBtn != null)
        {
            // Checks the Button component's enabled flag, not its interactable state; with no
            // Button on the object the sound always plays.
            if (!m_OwnerBtn.enabled && !playOnDisable) return;
        }

        if (PlayUISoundAction != null)
        {
            PlayUISoundAction(soundName);
        }

    }

}
