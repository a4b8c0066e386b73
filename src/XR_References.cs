/*
 * Exposes the XR origin, both ray interactors and a controller through a static instance, which
 * Awake sets to the last instance awakened.
 */
using UnityEngine;
using Unity.XR.CoreUtils;
using UnityEngine.XR.Interaction.Toolkit;

public class XR_References : MonoBehaviour
{
    public static XR_References instance;
    public XROrigin XR_Origin;
    public XRRayInteractor rayInteractor_right, rayInteractor_left;
    public ActionBasedController controller;

    private void Awake()
    {
        instance = this;
    }
}
