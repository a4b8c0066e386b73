using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

// Custom class to pair InputAction with UnityEvents for pressing and releasing
[System.Serializable]
public class InputAction_Events
{
    // The input action to check
    [Tooltip("Input action to check")]
    public InputAction action; 

    // Event to be triggered when the button is pressed
    [Tooltip("Event triggered when the button is pressed")]
    public UnityEvent OnPress = new UnityEvent(); 

    // Event to be triggered when the button is released
    [Tooltip("Event triggered when the button is released")]
    public UnityEvent OnRelease = new UnityEvent(); 

    // The handlers attached in Awake, kept so OnDestroy removes the same ones
    [System.NonSerialized] public System.Action<InputAction.CallbackContext> pressed, released;
}
/// <summary>
/// Raises each entry's OnPress when its action starts and OnRelease when it is canceled.
/// </summary>
public class SwitchRightControllerRays : MonoBehaviour
{
    [Tooltip("List of input actions and their respective events")]
    public List<InputAction_Events> actionEvents = new List<InputAction_Events>();

    // Method to handle the press of a button
    private void Pressed(InputAction_Events actionEvent)
    {
        actionEvent.OnPress.Invoke();
    }
    // Method to handle the release of a button
    private void Released(InputAction_Events actionEvent)
    {
        actionEvent.OnRelease.Invoke(); 
    }
    /// <summary>
    /// Handlers are attached once, in Awake, to the list as it is then. Entries added later get no
    /// handlers. An entry with a null action throws here.
    /// </summary>
    void Awake()
    {
        foreach (var actionEvent in actionEvents)
        {
            var action = actionEvent.action;

            // Subscribe to the 'started' event for button presses
            action.started += actionEvent.pressed = context => Pressed(actionEvent);

            // Subscribe to the 'canceled' event for button releases
            action.canceled += actionEvent.released = context => Released(actionEvent);
        }



    }
    private void OnDestroy()
    {
        // Iterate through each InputAction_Events in the list
        foreach (var actionEvent in actionEvents)
        {
            var action = actionEvent.action;

            // Unsubscribe from the 'started' event for button presses
            action.started -= actionEvent.pressed;

            // Unsubscribe from the 'canceled' event for button releases
            action.canceled -= actionEvent.released;
        }
    }
    /// <summary>
    /// Actions deliver callbacks only while enabled, which ties input to this component's enabled
    /// state. Awake runs first, so handlers exist before any input arrives.
    /// </summary>
    void OnEnable()
    {
        // Enable input for each action in the list
        foreach (var actionEvent in actionEvents)
        {
            actionEvent.action.Enable();
        }
    }

    void OnDisable()
    {
        // Disable input for each action in the list
        foreach (var actionEvent in actionEvents)
        {
            actionEvent.action.Disable();
        }
    }
}
