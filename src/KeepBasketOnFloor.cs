/*
 * Each frame in XR, places a basket on the floor in front of the camera. This starts only after a
 * coroutine sees more than two children on the character system and takes Camera.main. The target
 * point is projected forward from the camera, then dropped to the floor found by a downward
 * raycast, or to a fixed height if the ray misses.
 */
using UnityEngine;
using StoreManeger;
using System.Collections;
using UnityEngine.XR;

public class KeepBasketOnFloor : MonoBehaviour
{
    [SerializeField] private Transform basket;
    public Camera mainCamera;
    public float distanceFromCamera = 0.9f;
    public float floorFallbackY;
    public LayerMask floorLayer;
    private bool basket_pos;

    void Start()
    {
        StartCoroutine(Check_CSystem());
    }
    IEnumerator Check_CSystem()
    {
        yield return new WaitUntil(() => Player_references.ins.CharacterSystem.transform.childCount > 2);
        mainCamera = Camera.main;
        basket_pos = true;
    }

    void Update()
    {
        if (XRSettings.enabled && basket_pos && basket != null && mainCamera != null)
        {
            Vector3 cameraForward = mainCamera.transform.forward;
            // With the camera at (0, 1.6, 0) looking along +z and the default 0.9, the target
            // starts at (0, 1.6, 0.9) before its height is replaced.
            Vector3 floorTarget = mainCamera.transform.position + cameraForward * distanceFromCamera;

            // Raycast down from target position to find floor
            if (Physics.Raycast(floorTarget, Vector3.down, out RaycastHit hit, Mathf.Infinity, floorLayer))
            {
                floorTarget.y = hit.point.y;
            }
            else
            {
                floorTarget.y = floorFallbackY; // fallback
            }
            // Converts the world point into the parent's space, so setting localPosition puts the
            // basket at that world spot.
            Vector3 localPos = basket.parent.InverseTransformPoint(floorTarget);
            basket.localPosition = localPos;
            // Make the basket look at the camera
            basket.LookAt(mainCamera.transform);

            // Ensure proper rotation
            basket.eulerAngles = new Vector3(0, basket.eulerAngles.y - 90, 0);
        }
    }
}
