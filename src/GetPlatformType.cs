/*
 * Sets is_VR once external storage read and write permissions are both granted. It checks at Awake
 * and again whenever the application regains focus, such as after the permission prompt closes.
 * Each check that finds both permissions granted starts a new CheckPlatform coroutine, so is_VR
 * may be set more than once. Until the first run finishes, is_VR keeps its serialized or default
 * value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.XR;

public class GetPlatformType : MonoBehaviour
{
    public static GetPlatformType ins;
    /// <summary>
    /// False on WebGL and Windows players; elsewhere, Android included, it follows
    /// XRSettings.enabled at the time of the check.
    /// </summary>
    public bool is_VR;

    private void Awake()
    {
        ins = this;

        if (Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead) &&
            Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
        {
            Debug.Log("permissions granted.");
            StartCoroutine(CheckPlatform());
        }
        else
        {
            CheckAndRequestPermissions();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            CheckPermissionsResult();
        }
    }

    /// <summary>
    /// Requests only the permissions still missing; the result is picked up by the focus check, not
    /// here.
    /// </summary>
    void CheckAndRequestPermissions()
    {
        if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead))
        {
            Permission.RequestUserPermission(Permission.ExternalStorageRead);
        }

        if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
        {
            Permission.RequestUserPermission(Permission.ExternalStorageWrite);
        }
    }

    void CheckPermissionsResult()
    {
        if (Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead) &&
            Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
        {
            Debug.Log("permissions granted.");
            StartCoroutine(CheckPlatform());
        }
        else
        {
            Debug.LogWarning("permissions denied.");
        }
    }

    private IEnumerator CheckPlatform()
    {
        yield return new WaitForSeconds(1);

        if (Application.platform == RuntimePlatform.Android)
        {
            if (XRSettings.enabled)
            {
                is_VR = true;
            }
            else
            {
                is_VR = false;
            }
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            is_VR = false;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            is_VR = false;
        }
        else if (XRSettings.enabled)
        {
            is_VR = true;
        }
        else
        {
            is_VR = false;
        }
    }
}
