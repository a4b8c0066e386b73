/*
 * Shows a child object while the pointer rests on this object's collider. This only happens in
 * admin mode, and only while neither the settings view nor the admin panel is open. Under XR the
 * pointer is the right-hand ray interactor, fetched once the character system reports it has been
 * created. Otherwise a ray is cast from the main camera through the mouse position.
 * `isChildVisible` remembers the last state, so `SetActive` runs only when the state changes.
 */
using System.Collections;
using System.Collections.Generic;
using StoreManeger;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class Selection_Cube : MonoBehaviour
{
    public Transform childObject;
    public float maxRayDistance = 100f;
    public XRRayInteractor rayInteractor;
    /// <summary>
    /// Mirrors only the changes made here; if something else toggles the child, this flag does not
    /// follow.
    /// </summary>
    private bool isChildVisible;

    void Start()
    {
        if(XRSettings.enabled)
        {
            StartCoroutine(Assign_rayInteractor());
        }
    }

    private IEnumerator Assign_rayInteractor()
    {
        // `Player_references` exposes its XR references only after the character system exists, so
        // reading them earlier would find nothing.
        yield return new WaitUntil(() => Player_references.ins.is_Char_System_Created == true);
        rayInteractor = Player_references.ins.xrInteractionManager.GetComponent<XR_References>().rayInteractor_right;
    }

    void Update()
    {         
        // Each early return leaves the child as it was, so a shown child stays shown while
        // settings or the admin panel are open.
        if (User_Settings.Is_Show_Settings)
            return;
        
        if(AdminItemUI.ins.Admin_Panel.activeSelf)
            return;
        
        if(Switch_Mode.isAdmin == false)
            return;
        
        if (XRSettings.enabled)
        {
            // Stays null until `Assign_rayInteractor` finishes, so the XR path does nothing before
            // then.
            if (rayInteractor != null)
            {
                if (rayInteractor.TryGetCurrent3DRaycastHit(out RaycastHit hit))
                {
                    // Compares the hit transform itself, so a hit on some other collider, such as
                    // a child's, counts as a miss.
                    if (hit.transform == transform)
                    {
                        if (!isChildVisible)
                        {
                            childObject.gameObject.SetActive(true);
                            isChildVisible = true;
                        }
                    }
                    else
                    {
                        if (isChildVisible)
                        {
                            childObject.gameObject.SetActive(false);
                            isChildVisible = false;
                        }
                    }
                }
                else
                {
                    if (isChildVisible)
                    {
                        childObject.gameObject.SetActive(false);
                        isChildVisible = false;
                    }
                }
            }
        }
        else
        {
            if (Camera.main != null)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // `maxRayDistance` limits only the mouse path; the XR path relies on the
                // interactor's own range.
                if (Physics.Raycast(ray, out RaycastHit hit, maxRayDistance))
                {
                    if (hit.transform == transform)
                    {
                        if (!isChildVisible)
                        {
                            childObject.gameObject.SetActive(true);
                            isChildVisible = true;
                        }
                    }
                    else
                    {
                        if (isChildVisible)
                        {
                            childObject.gameObject.SetActive(false);
                            isChildVisible = false;
                        }
                    }
                }
                else
                {
                    if (isChildVisible)
                    {
                        childObject.gameObject.SetActive(false);
                        isChildVisible = false;
                    }
                }
            }
        }
    }
}
