/*
 * Chooses a platform mode in Awake from Application.platform, XRSettings.enabled and, on WebGL,
 * SystemInfo.deviceType. After a half-second delay it spawns that mode's rig prefab at SpwanPoint,
 * spawns the avatar, parents the avatar under the rig and normalizes its bone names. It then
 * raises is_avatar_ready, which CharMovement waits on, publishes head and hand transforms to
 * ControllerReferences and starts CharController's IK point coroutine. Instance is a plain static
 * assigned in Awake.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.XR;

namespace NexusCharacterSystem
{
    [System.Serializable]
    public class Controllers
    {
        /// <summary>
        /// Rig prefabs, one per platform mode; StartInitializing clones the one matching
        /// platformType.
        /// </summary>
        public GameObject XR_Controller;
        public GameObject PC_Controller;
        public GameObject Android_Controller;
    }

    public class SystemDetection : MonoBehaviour
    {
        public static SystemDetection Instance;

        [SerializeField]
        private Controllers Controllers;

        public enum PlatformType { Android_Device, PC_Device, XR_Device }
        public PlatformType platformType;
        /// <summary>
        /// The spawned rig instance; it stays unassigned until StartInitializing runs.
        /// </summary>
        public GameObject InputDevice;

        /// <summary>
        /// Avatar starts as the prefab to clone and is overwritten with the spawned instance during
        /// initialization.
        /// </summary>
        [Header("Character (Avatar)")]
        public GameObject Avatar;

        [Header("Character Positioning")]
        public Transform SpwanPoint;
        public GameObject TeleportationArea;

        /// <summary>
        /// Set once the avatar is parented and renamed; CharMovement polls it.
        /// </summary>
        public bool is_avatar_ready;
        private void Awake()
        {
            Instance = this;
            // On macOS or Windows, editor or player, XR mode follows XRSettings.enabled and PC
            // mode is used otherwise.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (!XRSettings.enabled)
                {
                    platformType = PlatformType.PC_Device;
                }
                else
                {
                    platformType = PlatformType.XR_Device;
                }
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (XRSettings.enabled)
                {
                    platformType = PlatformType.XR_Device;
                }
                else
                {
                    platformType = PlatformType.Android_Device;
                }
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                // Device types other than Handheld and Desktop, and platforms with no branch here,
                // leave platformType at its serialized value.
                if (SystemInfo.deviceType == DeviceType.Handheld)
                {
                    Debug.Log("Running on a mobile device (phone or tablet)");
                    platformType = PlatformType.Android_Device;
                }
                else if (SystemInfo.deviceType == DeviceType.Desktop)
                {
                    Debug.Log("Running on a desktop device (PC or Mac)");
                    platformType = PlatformType.PC_Device;
                }
            }

            InitializeAvatar();
        }

        public void InitializeAvatar()
        {
            StartCoroutine(StartInitializing());
        }

        IEnumerator StartInitializing()
        {
            Debug.Log("Initializing Player");

            // Spawning waits half a second after Awake.
            yield return new WaitForSeconds(0.5f);
           
            if (platformType == PlatformType.XR_Device)
            {                
                InputDevice = Instantiate(Controllers.XR_Controller, SpwanPoint.transform.position, Quaternion.identity);
                InputDevice.name = "XR_Controller";
                InputDevice.transform.SetParent(this.transform);
                // The world position given here becomes a local one once SetParent runs with
                // worldPositionStays false.
                Avatar = Instantiate(Avatar, new Vector3(0,-0.98f, 0), Quaternion.identity);
            }
            else if (platformType == PlatformType.PC_Device)
            {
                InputDevice = Instantiate(Controllers.PC_Controller, SpwanPoint.transform.position, Quaternion.identity);
                InputDevice.name = "PC_Controller";
                InputDevice.transform.SetParent(this.transform);                
                Avatar = Instantiate(Avatar, new Vector3(0, -0.98f, 0), Quaternion.identity);
            }
            else if (platformType == PlatformType.Android_Device)
            {               
                InputDevice = Instantiate(Controllers.Android_Controller, SpwanPoint.transform.position, Quaternion.identity);
                InputDevice.name = "Android_Controller";
                InputDevice.transform.SetParent(this.transform);                
                Avatar = Instantiate(Avatar, new Vector3(0, -0.98f, 0), Quaternion.identity);
            }
            // Switches off the camera on this object's first child; SetParent appended the rig as
            // the last child, so index 0 refers to an earlier child when one exists.
            transform.GetChild(0).GetComponent<Camera>().gameObject.SetActive(false);
            // The position becomes local, so the avatar stands at (0, -0.98, 0) under the rig.
            Avatar.transform.SetParent(InputDevice.transform, false);

            // Rename child objects recursively
            RenameChildObjects(Avatar.transform);

            // Set before the IK lookups; CharMovement's WaitUntil sees it on a later frame.
            is_avatar_ready = true;

            // Store the controller transforms in the shared references
            ControllerReferences.ik_Head = FindChildByName(InputDevice.transform, "Main Camera");
            // Each lookup returns the first depth-first match by case-sensitive substring, or null
            // when none is found.
            ControllerReferences.ik_Right = FindChildByName(InputDevice.transform, "Right Controller");
            ControllerReferences.ik_Left = FindChildByName(InputDevice.transform, "Left Controller");


            // Started on this object, so the coroutine runs only while this SystemDetection stays
            // active.
            StartCoroutine(CharController.instance.Create_IK_Points());
        }
        /// <summary>
        /// Pre-order search: each child's name is tested before its subtree, and the parent's own
        /// name is never tested.
        /// </summary>
        private Transform FindChildByName(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name.Contains(name))
                {
                    return child;
                }

                // If the child has its own children, search recursively within them
                Transform foundChild = FindChildByName(child, name);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Rewrites "mixamorig" followed by one or more digits and a colon into "mixamorig:" across
        /// the whole subtree; e.g. "mixamorig5:Hips" becomes "mixamorig:Hips", and the root's own
        /// name is left unchanged.
        /// </summary>
        private void RenameChildObjects(Transform parent)
        {
            // Iterate through each child object
            foreach (Transform child in parent)
            {
                // Check if the child has a matching name condition
                if (Regex.IsMatch(child.name, @"mixamorig\d+:"))
                {
                    // Change the name
                    string newName = Regex.Replace(child.name, @"mixamorig\d+:", "mixamorig:");
                    child.name = newName;
                }

                // Recursively check and rename the children of each child
                if (child.childCount > 0)
                {
                    RenameChildObjects(child);
                }
            }
        }
    }
}
