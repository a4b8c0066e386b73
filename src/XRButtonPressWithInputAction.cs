/*
 * Logs a message each time the Activate action of the XRI RightHand Interaction map is performed.
 * It subscribes and enables on enable, and undoes both on disable.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class XRButtonPressWithInputAction : MonoBehaviour
{
    public InputActionAsset inputActionAsset;
    private InputAction triggerAction;

    void OnEnable()
    {
        triggerAction = inputActionAsset.FindActionMap("XRI RightHand Interaction").FindAction("Activate");
        triggerAction.performed += OnTriggerPressed;
        triggerAction.Enable();
    }

    void OnDisable()
    {
        triggerAction.performed -= OnTriggerPressed;
        triggerAction.Disable();
    }

    private void OnTriggerPressed(InputAction.CallbackContext context)
    {
        Debug.Log("Trigger button pressed!");
    }
}
