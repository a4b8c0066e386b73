/*
 * Sends a haptic pulse to the assigned controller when this UI element is clicked; entering the
 * element does nothing.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

public class UIHapticsHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    public XRBaseController controller;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Half strength for 0.2 seconds; skipped when no controller is set.
        TriggerHaptics(0.5f, 0.2f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      
    }

    private void TriggerHaptics(float amplitude, float duration)
    {
        if (controller != null)
        {
            controller.SendHapticImpulse(amplitude, duration);
        }
    }
}
