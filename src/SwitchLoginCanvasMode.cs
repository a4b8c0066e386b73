/*
 * Sets up the login UI one frame after start, for either XR or flat-screen use. With XR enabled,
 * it hides the desktop camera and background, shows the quit button, passes UI input to the XR
 * input module and turns the canvas into a world-space panel. Otherwise it does the reverse, hides
 * the XR tools and puts the canvas in screen-space overlay. SetCanvasToWorldSpace records the
 * canvas transform, and SetCanvasToScreenOverlay writes those recorded values back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.InputSystem.UI;
using InputSystemUIInputModule = UnityEngine.InputSystem.UI.InputSystemUIInputModule;
using UnityEngine.XR.Interaction.Toolkit.UI;

public class SwitchLoginCanvasMode : MonoBehaviour
{
    public Canvas uiCanvas; // Your UI Canvas
    public GameObject Login_Background,eventSystem, XRTools, Btn_Quit;
    public Camera xrMainCamera, mainCamera; // Reference to the XR camera
    public bool isWorldSpace = false; // Track if canvas is currently in World

    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Quaternion originalRotation;

    private void Start()
    {
        StartCoroutine(Check_Mode());
    }

    IEnumerator Check_Mode()
    {
        // Yields one frame before reading XRSettings.enabled, so the check runs after every Start
        // call of the first frame.
        yield return null;
        if (UnityEngine.XR.XRSettings.enabled)
        {
            mainCamera.gameObject.SetActive(false);
            uiCanvas.worldCamera = xrMainCamera;
            Login_Background.SetActive(false);
            Btn_Quit.SetActive(true);
            // The canvas is moved to the origin before SetCanvasToWorldSpace records it, so the
            // saved position is zero.
            uiCanvas.transform.position = Vector3.zero;
            // Each branch leaves only one of the two UI input modules enabled.
            eventSystem.GetComponent<InputSystemUIInputModule>().enabled = false;
            eventSystem.GetComponent<XRUIInputModule>().enabled = true;
            SetCanvasToWorldSpace();
        }
        else
        {
            mainCamera.gameObject.SetActive(true);
            uiCanvas.worldCamera = mainCamera;
            Login_Background.SetActive(true);
            Btn_Quit.SetActive(false);
            XRTools.SetActive(false);
            SetCanvasToScreenOverlay();
            eventSystem.GetComponent<InputSystemUIInputModule>().enabled =true;
            eventSystem.GetComponent<XRUIInputModule>().enabled = false;
        }
    }
    public void SetCanvasToWorldSpace()
    {
        // Store original values before switching
        originalPosition = uiCanvas.transform.position;
        originalScale = uiCanvas.transform.localScale;
        originalRotation = uiCanvas.transform.rotation;

        // Configure Canvas for World Space
        uiCanvas.renderMode = RenderMode.WorldSpace;
        // Set after the render mode changes, this puts the canvas at (960, 541, 12) in its
        // parent's space.
        uiCanvas.GetComponent<RectTransform>().localPosition = new Vector3(960f, 541f, 12f);

        isWorldSpace = true;
    }
    public void SetCanvasToScreenOverlay()
    {
        // Detach from XR camera & restore original world position
        uiCanvas.transform.SetParent(null);
        uiCanvas.transform.position = originalPosition;
        uiCanvas.transform.localScale = originalScale;
        uiCanvas.transform.rotation = originalRotation;
        // Change render mode back to screen space overlay
        uiCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        isWorldSpace = false;
    }
}
