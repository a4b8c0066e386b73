/*
 * Teleports the XR rig to the spawn point at start and swaps between a teleport ray object and a
 * plain ray object on request. Start runs a coroutine that waits for the teleport interactor to be
 * registered, hides it, links the teleportation area to the input device's provider and queues a
 * teleport to SystemDetection's spawn point. OnTeleportCompleted, hooked to that provider,
 * restores the camera height from CharController. Switcher_On and Switcher_Off record the
 * requested state in is_On and start SwitchInteractors, which reads it to pick the active object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Unity.XR.CoreUtils;
using NexusCharacterSystem;

public class InteractSwitch : MonoBehaviour
{
    public GameObject TeleportInteract;
    public GameObject RayInteract;
    public GameObject Floor;

    /// <summary>
    /// The last requested state, read again after the switch-off delay, so a later call overrides a
    /// pending switch-off.
    /// </summary>
    bool is_On;
    void Start()
    {
        StartCoroutine(TeleportTurnOff());
    }
    IEnumerator TeleportTurnOff()
    {
        // Polls once per frame until the interactor has an interaction manager, and only then
        // deactivates it.
        yield return new WaitUntil(()=>TeleportInteract.GetComponent<XRRayInteractor>().interactionManager != null);
        TeleportInteract.SetActive(false);
        TeleportationArea teleportationArea = SystemDetection.Instance.TeleportationArea.GetComponentInChildren<TeleportationArea>();
        teleportationArea.teleportationProvider = SystemDetection.Instance.InputDevice.GetComponentInChildren<TeleportationProvider>();


        TeleportRequest request = new TeleportRequest
        {
            destinationPosition = SystemDetection.Instance.SpwanPoint.position,
            destinationRotation = Quaternion.Euler(SystemDetection.Instance.SpwanPoint.eulerAngles)
        };
        // The controller stays disabled while the teleport is queued and is only re-enabled by
        // OnTeleportCompleted.
        SystemDetection.Instance.InputDevice.GetComponentInChildren<XROrigin>().GetComponent<CharacterController>().enabled = false;
        teleportationArea.teleportationProvider.QueueTeleportRequest(request);

        // Subscribe OnTeleportCompleted to the endLocomotion event
        teleportationArea.teleportationProvider.endLocomotion += OnTeleportCompleted;

    }
    /// <summary>
    /// This is subscribed to endLocomotion, so it runs after every locomotion this provider ends,
    /// not only the spawn teleport. It reapplies the camera height and turns the CharacterController
    /// back on each time.
    /// </summary>
    void OnTeleportCompleted(LocomotionSystem locomotionSystem)
    {
        SystemDetection.Instance.InputDevice.GetComponentInChildren<XROrigin>().CameraYOffset = CharController.instance.CameraOffset;
        SystemDetection.Instance.InputDevice.GetComponentInChildren<XROrigin>().GetComponent<CharacterController>().enabled = true;
        Debug.Log("Teleportation completed!");
    }

    public void Switcher_On()
    {
        is_On = true;
        StartCoroutine(SwitchInteractors());
    }
    public void Switcher_Off()
    {
        is_On = false;
        StartCoroutine(SwitchInteractors());
    }

    IEnumerator SwitchInteractors()
    {
        if (is_On)
        {
            // A switch-on request made while the ray holds a selection is dropped, and nothing
            // retries it later.
            if (!RayInteract.GetComponent<XRRayInteractor>().hasSelection)
            {
                TeleportInteract.SetActive(true);
                RayInteract.SetActive(false);
            }
        }
        else
        {
            // Switching back waits 0.1 s, unless switched on meanwhile. Switching on has no delay.
            yield return new WaitForSeconds(0.1f);
            // For example, calling Off and then On within 0.1 s makes this waiting Off coroutine
            // exit, so the teleport object stays active.
            if (is_On) yield break;
            TeleportInteract.SetActive(false);
            RayInteract.SetActive(true);
        }
    }
}
