/*
 * Binds each configured input action's start and cancel phases to a pair of UnityEvents, so a
 * press invokes OnPress and a release invokes OnRelease. Handlers are made once in Awake and
 * stored per entry, so OnDestroy can remove exactly those delegates. OnEnable and OnDisable only
 * switch the actions on and off. Entries added to the list after Awake get no handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using StoreManeger;
using UnityEngine.InputSystem;

[System.Serializable]
public class InputActionWithEvents
{
    [Tooltip("Input action to check")]
    public InputAction action;

    [Tooltip("Event triggered when the button is pressed")]
    public UnityEvent OnPress = new UnityEvent();

    [Tooltip("Event triggered when the button is released")]
    public UnityEvent OnRelease = new UnityEvent();
}

public class OnButtonPress : MonoBehaviour
{
    [Tooltip("List of input actions and their respective events")]
    public List<InputActionWithEvents> actionEvents = new List<InputActionWithEvents>();

    /// <summary>
    /// Keyed by the entry object, so two entries that share one InputAction are still separate
    /// keys; the stored lambda is the only reference that can later unsubscribe it.
    /// </summary>
    private readonly Dictionary<InputActionWithEvents, System.Action<InputAction.CallbackContext>> pressHandlers = new Dictionary<InputActionWithEvents, System.Action<InputAction.CallbackContext>>();
    private readonly Dictionary<InputActionWithEvents, System.Action<InputAction.CallbackContext>> releaseHandlers = new Dictionary<InputActionWithEvents, System.Action<InputAction.CallbackContext>>();

    private void Awake()
    {
        foreach (var actionEvent in actionEvents)
        {
            var action = actionEvent.action;

            // Each lambda captures its own entry; the callback context is ignored.
            System.Action<InputAction.CallbackContext> pressHandler = context => Pressed(actionEvent);
            System.Action<InputAction.CallbackContext> releaseHandler = context => Released(actionEvent);
            pressHandlers[actionEvent] = pressHandler;
            releaseHandlers[actionEvent] = releaseHandler;

            // For a plain button, started fires as it is pressed and canceled as it is let go,
            // which serve as press and release here.
            action.started += pressHandler;
            action.canceled += releaseHandler;
        }
    }

    private void OnDestroy()
    {
        foreach (var actionEvent in actionEvents)
        {
            var action = actionEvent.action;

            // TryGetValue skips any entry that has no stored handler.
            if (pressHandlers.TryGetValue(actionEvent, out var pressHandler))
                action.started -= pressHandler;
            if (releaseHandlers.TryGetValue(actionEvent, out var releaseHandler))
                action.canceled -= releaseHandler;
        }
    }

    private void OnEnable()
    {
        foreach (var actionEvent in actionEvents)
        {
            actionEvent.action.Enable();
        }
    }

    private void OnDisable()
    {
        foreach (var actionEvent in actionEvents)
        {
            actionEvent.action.Disable();
        }
    }

    private void Pressed(InputActionWithEvents actionEvent)
    {
        actionEvent.OnPress.Invoke();
    }

    private void Released(InputActionWithEvents actionEvent)
    {
        actionEvent.OnRelease.Invoke();
    }
}
