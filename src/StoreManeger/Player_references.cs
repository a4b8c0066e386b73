/*
 * Sets up the player once the character system has spawned its parts. Awake makes sure an
 * EventSystem exists and starts Controller_Check, which waits for the character's children, caches
 * its components and adapts the camera, cart button and mirror to the platform. It then attaches
 * the player tools to the avatar and wires hand IK and controllers for either desktop or XR, in
 * user or admin mode. is_Char_System_Created turns true only after all of this has finished. Other
 * components use the instance to switch movement and XR collision on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NexusCharacterSystem;
using UnityEngine.InputSystem;
using Unity.XR.CoreUtils;
using System;
using UnityEngine.InputSystem.Haptics;
using UnityEngine.EventSystems;
using UnityEngine.XR.Interaction.Toolkit;
using StoreManeger;

namespace StoreManeger
{
    public class Player_references : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; Admin_Control calls Disable_Movement and Enable_Movement through it.
        /// </summary>
        public static Player_references ins;

        [Header("Main Objects")]
        public GameObject CharacterSystem;
        public GameObject Player_Tools;
        public GameObject Right_Basket_Handle, Left_Basket_Handle, Btn_ShowShoppingCart, Mirror, Shopping_Cart;
        public Canvas uiCanvas;

        [Header("Character System Scripts")]
        public SystemDetection systemDetection;
        public CharMovement charMovement;
        public CharController characterController;
        public IKTargetFollowVRRig IKRig;
        public Camera mainCamera;

        [Header("Buttons Action")]
        public GameObject Right_Actions;
        public GameObject Left_Actions;
        public GameObject XROrigin_Actions;

        [Header("XR Objects")]
        public XROrigin xrOrigin;
        public XRInteractionManager xrInteractionManager;
        public GameObject leftHandController;
        public GameObject rightHandController;

        public bool is_Char_System_Created;

        private void Awake()
        {
            ins = this;
            Debug.Log("Default avatar hass been added!");

            // An EventSystem is created only when none is found, and it is kept across scene loads
            // so later scenes reuse it.
            if (FindObjectOfType<EventSystem>() == null)
            {
                Debug.Log("Creating Event System ...");

                GameObject eventSystem = new GameObject("EventSystem");
                eventSystem.AddComponent<EventSystem>();
                eventSystem.AddComponent<StandaloneInputModule>();
                DontDestroyOnLoad(eventSystem);

                print("New event system added!");
            }
            else
            {
                Debug.Log("There is an Event system exists");
            }

            StartCoroutine(Controller_Check());
        }

        private IEnumerator Controller_Check()
        {

            // The avatar must already be loaded by AvatarDownloader before this runs, since it is
            // assigned before any wait.
            CharacterSystem.GetComponent<SystemDetection>().Avatar = AvatarDownloader.ins.loadedAvatar;

            // Waits until the character system has at least three children; the component lookups
            // below assume they are present once this is true.
            yield return new WaitUntil(() => CharacterSystem.transform.childCount > 2);
            charMovement = CharacterSystem.GetComponentInChildren<CharMovement>();
            characterController = CharacterSystem.GetComponentInChildren<CharController>();
            systemDetection = CharacterSystem.GetComponent<SystemDetection>();
            // The near plane and the cached camera both come from the first Camera under the input
            // device.
            systemDetection.InputDevice.GetComponentInChildren<Camera>().nearClipPlane = 0.3f;
            mainCamera = systemDetection.InputDevice.GetComponentInChildren<Camera>();

            // Desktop shows the cart button, hides the mirror and turns off post-processing; every
            // other platform does the reverse.
            if (systemDetection.platformType == SystemDetection.PlatformType.PC_Device)
            {
                Btn_ShowShoppingCart.SetActive(true);
                Mirror.SetActive(false);
                mainCamera.GetComponent<UnityEngine.Rendering.Universal.UniversalAdditionalCameraData>().renderPostProcessing = false;
            }
            else
            {
                Btn_ShowShoppingCart.SetActive(false);
                Mirror.SetActive(true);
                mainCamera.GetComponent<UnityEngine.Rendering.Universal.UniversalAdditionalCameraData>().renderPostProcessing = true;
            }

            // The two half-second waits give the avatar time to settle before its IK rig and
            // position are read.
            yield return new WaitForSeconds(0.5f);

            IKRig = systemDetection.Avatar.GetComponent<IKTargetFollowVRRig>();

            yield return new WaitForSeconds(0.5f);

            Vector3 Player_Pos = systemDetection.Avatar.transform.position;
            // For example, an avatar at (3, 0, 5) puts the tools at (3, 1, 5.1); y is fixed at 1
            // whatever the avatar's height.
            Player_Tools.transform.position = new Vector3(Player_Pos.x, 1, Player_Pos.z + 0.1f);
            Player_Tools.transform.SetParent(systemDetection.Avatar.transform, true);

            // Desktop setup: users hold the basket handles with full hand weight, while admins get
            // weight .1 and follow controllers found by name.
            if (!UnityEngine.XR.XRSettings.enabled)
            {
                if (!Switch_Mode.isAdmin)
                {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 1;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 1;
                    IKRig.rightHand.vrTarget = Right_Basket_Handle.transform;
                    IKRig.leftHand.vrTarget = Left_Basket_Handle.transform;
                }
                else
                {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = .1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = .1f;

                    // GameObject.Find needs objects named exactly "Left Controller" and "Right
                    // Controller" to be active in the scene.
                    leftHandController = GameObject.Find("Left Controller");
                    rightHandController = GameObject.Find("Right Controller");
                    IKRig.rightHand.vrTarget = rightHandController.transform;
                    IKRig.leftHand.vrTarget = leftHandController.transform;
                }
                Shopping_Cart.GetComponent<BoxCollider>().enabled = false;
                systemDetection.TeleportationArea.SetActive(false);
            }
            else
            {
                xrOrigin = systemDetection.InputDevice.GetComponentInChildren<XROrigin>();
                xrInteractionManager = FindObjectOfType<XRInteractionManager>();
                print("xrInteractionManager has been found ....");
                // The XR_References.instance lines below expect the component to be reachable
                // right after AddComponent.
                xrOrigin.gameObject.AddComponent<XRCollisionsSwitch>();
                xrInteractionManager.gameObject.AddComponent<XR_References>();
                systemDetection.InputDevice.GetComponentInChildren<CharacterController>().radius = 0.25f;

                XR_References.instance.XR_Origin = FindObjectOfType<XROrigin>();
                XR_References.instance.controller = FindObjectOfType<ActionBasedController>();

                leftHandController = GameObject.Find("Left Controller");
                rightHandController = GameObject.Find("Right Controller");
                CopyComponents(this.Right_Actions, rightHandController);
                CopyComponents(this.Left_Actions, leftHandController);
                CopyComponents(this.XROrigin_Actions, xrOrigin.gameObject);

                // The right ray interactor is taken from the right controller's second child, and
                // the left one from the left controller itself.
                XR_References.instance.rayInteractor_right = rightHandController.transform.GetChild(1).GetComponent<XRRayInteractor>();
                XR_References.instance.rayInteractor_left = leftHandController.GetComponent<XRRayInteractor>();

                // In XR user mode the IK targets are left as they are; only admin mode points the
                // hands at the controllers.
                if (!Switch_Mode.isAdmin)
                {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = 1;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = 1;
                }
                else
                {
                    systemDetection.InputDevice.GetComponent<CharController>().Right_Hand_Weight = .1f;
                    systemDetection.InputDevice.GetComponent<CharController>().Left_Hand_Weight = .1f;
                    IKRig.rightHand.vrTarget = rightHandController.transform;
                    IKRig.leftHand.vrTarget = leftHandController.transform;

                    // This hands the right ray to Admin_Control, which needs it for
                    // VR_Admin_Selection.
                    Admin_Control.ins.rayInteractor = XR_References.instance.rayInteractor_right;
                }
            }

            is_Char_System_Created = true;
        }

        /// <summary>
        /// Adds a new OnButtonPress to the target and rebuilds every entry of the source's list
        /// into a fresh list; the source must already have an OnButtonPress.
        /// </summary>
        private void CopyComponents(GameObject sourceGameObject, GameObject targetGameObject)
        {
            // 克隆組件
            var originalComponent = sourceGameObject.GetComponent<OnButtonPress>();
            var newComponent = targetGameObject.AddComponent<OnButtonPress>();

            newComponent.actionEvents = new System.Collections.Generic.List<InputActionWithEvents>();
            foreach (InputActionWithEvents entry in originalComponent.actionEvents)
            {
                InputActionWithEvents copy = new InputActionWithEvents();
                copy.action = entry.action;
                copy.OnPress = entry.OnPress;
                copy.OnRelease = entry.OnRelease;
                newComponent.actionEvents.Add(copy);
            }
        }

        /// <summary>
        /// Disable_Movement and Enable_Movement toggle the first CharMovement under the character
        /// system, so they need CharacterSystem to still exist.
        /// </summary>
        public void Disable_Movement()
        {
            CharacterSystem.GetComponentInChildren<CharMovement>().enabled = false;
        }

        public void Enable_Movement()
        {
            CharacterSystem.GetComponentInChildren<CharMovement>().enabled = true;
        }

        /// <summary>
        /// Works only after the XR branch of Controller_Check has set xrOrigin and added
        /// XRCollisionsSwitch.
        /// </summary>
        public void XRCollsionSwitch_Enable()
        {
            xrOrigin.gameObject.GetComponent<XRCollisionsSwitch>().Enable_Collision();
        }

        public void XRCollsionSwitch_Disable()
        {
            xrOrigin.gameObject.GetComponent<XRCollisionsSwitch>().Disable_Collision();
        }

        public void DestroyCharacterSystem()
        {
            if (CharacterSystem != null)
            {
                Destroy(CharacterSystem);
                // Clearing the field makes a repeated call do nothing, but calls that need
                // CharacterSystem, such as the movement toggles, will no longer find it.
                CharacterSystem = null;
            }
        }
    }
}
