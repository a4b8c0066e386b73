/*
 * At startup, adds an OnButtonPress to the target object and fills its list with one new entry per
 * entry of the source object's OnButtonPress.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public class CopyComponent : MonoBehaviour
{
    public GameObject sourceGameObject;
    public GameObject targetGameObject;
    void Start()
    {
        OnButtonPress sourceComponent = sourceGameObject.GetComponent<OnButtonPress>();
        OnButtonPress targetComponent = targetGameObject.AddComponent<OnButtonPress>();

        targetComponent.actionEvents = new List<InputActionWithEvents>();
        foreach (InputActionWithEvents action in sourceComponent.actionEvents)
        {
            InputActionWithEvents copiedAction = new InputActionWithEvents();
            // Fields are assigned by reference, so each copy shares the source's InputAction and
            // UnityEvent objects; only the wrapper entries are new.
            copiedAction.action = action.action;
            copiedAction.OnPress = action.OnPress;
            copiedAction.OnRelease = action.OnRelease;
            targetComponent.actionEvents.Add(copiedAction);
        }
    }
}
