/*
 * Manages the UI canvas's render mode. Start sets the canvas to screen-space overlay, then waits
 * for the character system. Under XR it takes the player's canvas and camera, and adds a
 * tracked-device raycaster if the canvas lacks one. It then scales the canvas down, more for
 * admins, and moves it into world space on the player's tools. Without XR the canvas stays in
 * overlay. `SetCanvasToWorldSpace` records the transform it finds so `SetCanvasToScreenOverlay`
 * can restore it.
 */
using System.Collections;
using StoreManeger;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit.UI;

public class SwitchCanvasMode : MonoBehaviour
{
    public Canvas uiCanvas;
    public GameObject Panel_Cover;
    private Camera mainCamera;
    /// <summary>
    /// Written by `SetCanvasToWorldSpace` and read back by `SetCanvasToScreenOverlay`.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 originalScale;
    private Quaternion originalRotation;
    public bool isWorldSpace = false;

    public bool is_Character_Created;
    public Button BtnShowSettings;

    void Start()
    {
        SetCanvasToScreenOverlay();
        StartCoroutine(Check_Character_System());
    }

    private IEnumerator Check_Character_System()
    {
        yield return new WaitUntil(()=> Player_references.ins.is_Char_System_Created == true);
        is_Character_Created = true;
        uiCanvas = Player_references.ins.uiCanvas;
        if (XRSettings.enabled)
        {
            mainCamera = Player_references.ins.mainCamera;
            uiCanvas.worldCamera = mainCamera;
            // XR ray interactors need a `TrackedDeviceGraphicRaycaster` to click a canvas; the
            // check keeps a second one from being added.
            if (!uiCanvas.transform.GetComponent<TrackedDeviceGraphicRaycaster>())
            {
                uiCanvas.transform.AddComponent<TrackedDeviceGraphicRaycaster>();
            }
            Panel_Cover.SetActive(false);
            // Scale sets canvas units per metre: 0.001 gives 1000 units per metre, and 0.0007
            // about 1429.
            if(Switch_Mode.isAdmin == false)
                uiCanvas.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            else
                uiCanvas.transform.localScale = new Vector3(0.0007f, 0.0007f, 0.0007f);
            // Scale must be set before `SetCanvasToWorldSpace`, because the size computed there
            // divides by it.
            uiCanvas.transform.position = Vector3.zero;
            BtnShowSettings.gameObject.SetActive(false);
            SetCanvasToWorldSpace();
        }
        else
        {
            SetCanvasToScreenOverlay();
        }     
    }

    public void SetCanvasToWorldSpace()
    {
        // Store original values
        originalPosition = uiCanvas.transform.position;
        originalScale = uiCanvas.transform.localScale;
        originalRotation = uiCanvas.transform.rotation;

        // Set canvas to World Space
        uiCanvas.renderMode = RenderMode.WorldSpace;
        RectTransform canvasRect = uiCanvas.GetComponent<RectTransform>();
        // With scale 0.001 the rect is 500 by 500 units; with 0.0007 it is about 714 units a side.
        canvasRect.sizeDelta = new Vector2(0.5f, 0.5f) / uiCanvas.transform.localScale.x; // half a metre a side, in canvas units

        // Set parent and position
        uiCanvas.transform.SetParent(Player_references.ins.Player_Tools.transform, true);
        if (Switch_Mode.isAdmin == false)
        {
            // Offsets are in `Player_Tools`' local frame; the admin canvas sits 0.1 further along
            // x and 0.2 higher.
            canvasRect.localPosition = new Vector3(-1, 0.5f, -0.1f);
            canvasRect.localEulerAngles = new Vector3(15, -90, 0);
        }
        else
        {
            canvasRect.localPosition = new Vector3(-0.9f, 0.7f, -0.1f);
            canvasRect.localEulerAngles = new Vector3(15, -90, 0);
        }

        isWorldSpace = true;
    }


    public void SetCanvasToScreenOverlay()
    {
        // Revert to original parent and position
        uiCanvas.transform.SetParent(null);
        uiCanvas.transform.position = originalPosition;
        uiCanvas.transform.localScale = originalScale;
        uiCanvas.transform.rotation = originalRotation;

        // Set canvas to Screen Space - Overlay
        uiCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

        isWorldSpace = false;
    }
}
