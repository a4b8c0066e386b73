using UnityEngine;

public class UIFollowCamera : MonoBehaviour
{
    public Transform cameraTransform;
    public float distanceFromCamera = 2f;
    public float followSpeed = 2f;
    public float rotationSpeed = 5f;

    /// <summary>
    /// Falls back to Camera.main, which must exist at Start.
    /// </summary>
    void Start()
    {
        if (cameraTransform == null)
        {
            cameraTransform = Camera.main.transform; // Get the main camera automatically
        }
    }
    /// <summary>
    /// Each frame moves a fraction of the remaining gap, so the UI eases rather than snaps; speed 2
    /// at 60 fps covers about 3% per frame.
    /// </summary>
    void Update()
    {
        // Calculate the target position (in front of the camera)
        Vector3 targetPosition = cameraTransform.position + 
                                 cameraTransform.forward * distanceFromCamera;

        // Smoothly move the UI to the new position in world space
        transform.position = Vector3.Lerp(transform.position, targetPosition, 
                                          Time.deltaTime * followSpeed);

        // Make the UI always face the camera (so it's visible)
        Quaternion targetRotation = Quaternion.LookRotation(cameraTransform.forward);
        // Uses the camera's forward rather than looking at the camera, so the panel's front faces
        // the viewer.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 
                                             Time.deltaTime * rotationSpeed);
    }
}
