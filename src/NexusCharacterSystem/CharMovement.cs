/*
 * Moves the player rig and turns its camera in one of three input modes taken from
 * SystemDetection's platform type: on-screen joysticks, keyboard and mouse, or the XR left-hand
 * stick. Start records the mode in p_Index and launches a coroutine that waits for
 * SystemDetection.Instance.is_avatar_ready, fetches the avatar's Animator and only then opens the
 * Controllers_SetActive gate. FixedUpdate runs movement for every mode and joystick look, while
 * Update handles mouse look. Movement is camera-relative on the XZ plane, drives the animator's
 * isWalking flag, rewinds the Walk clip for non-forward input and pins the object's height at 1.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit;
using Unity.XR.CoreUtils;
using System.Collections;
using UnityEngine.XR;
using System.Collections.Generic;

namespace NexusCharacterSystem
{
    public class CharMovement : MonoBehaviour
    {
        /// <summary>
        /// Assigned only when XR is enabled at avatar-ready time and null otherwise; the XR
        /// movement branch and OnDestroy read it.
        /// </summary>
        private XROrigin xrOrigin;
        public bool looking;
        /// <summary>
        /// Accumulated camera pitch and yaw in degrees; HandleLook clamps pitch to ±45, while yaw
        /// grows without bound.
        /// </summary>
        private float xRotation;
        private float yRotation;

        [Header("Movements properties")]
        public float moveSpeed = 2f;
        public float lookSpeed = 2f;
        /// <summary>
        /// Dead zone applied only to the look joystick in mode 1; movement input is used as read.
        /// </summary>
        public float joystickThreshold = 0.1f;
        /// <summary>
        /// Gate for Update and FixedUpdate; it stays false until the avatar is ready, so no input
        /// is handled before AvatarAnimator is assigned.
        /// </summary>
        public bool Controllers_SetActive;

        public CharacterController characterController;
        Camera playerCamera;

        [Header("Joysticks references")]
        public Joystick movementJoystick;
        public Joystick lookJoystick;
        /// <summary>
        /// Input mode: 1 on-screen joysticks, 2 keyboard and mouse, 3 XR controllers; Start sets it
        /// once from the detected platform.
        /// </summary>
        public int p_Index;

        //Animator
        public Animator AvatarAnimator;
        /// <summary>
        /// Needs SystemDetection.Instance to be set already; SystemDetection assigns it in its
        /// Awake.
        /// </summary>
        void Start()
        {
            print(SystemDetection.Instance.platformType.ToString());
            
            switch (SystemDetection.Instance.platformType)
            {
                case SystemDetection.PlatformType.Android_Device:                  
                    playerCamera = Camera.main;
                    characterController.GetComponent<CharacterController>();
                    p_Index = 1;
                    break;
                case SystemDetection.PlatformType.PC_Device:                   
                    playerCamera = Camera.main;
                    characterController.GetComponent<CharacterController>();
                    p_Index = 2;
                    break;
                case SystemDetection.PlatformType.XR_Device:                    
                    playerCamera = Camera.main;
                    characterController.GetComponent<CharacterController>();
                    p_Index = 3;
                    break;
            }

            StartCoroutine(Check_Avatar_Intializing());          
        }

        IEnumerator Check_Avatar_Intializing()
        {
            // WaitUntil checks the flag once per frame, so setup resumes on a frame after
            // SystemDetection marks the avatar ready.
            yield return new WaitUntil(() => SystemDetection.Instance.is_avatar_ready == true);
            AvatarAnimator = SystemDetection.Instance.Avatar.GetComponent<Animator>();
            Controllers_SetActive = true;
            // Uses XRSettings.enabled, the same flag SystemDetection reads to choose XR mode on
            // desktop and Android.
            if (XRSettings.enabled)
            {
                xrOrigin = SystemDetection.Instance.InputDevice.GetComponentInChildren<XROrigin>();
                // Replaces the inspector-assigned controller with the one on the XR rig, so Move
                // and the teleport handlers act on the rig.
                characterController = xrOrigin.GetComponent<CharacterController>();
            
                var teleportationProvider = xrOrigin.GetComponent<TeleportationProvider>();
                if (teleportationProvider != null)
                {
                    teleportationProvider.beginLocomotion += OnTeleportBegin;
                    teleportationProvider.endLocomotion += OnTeleportEnd;
                }
                // Offset from the rig origin to the avatar with its height forced to 0.3; e.g.
                // avatar at (0.2, -0.98, 0.5) and origin at (0, 0, 0) give center (0.2, 0.3, 0.5).
                Vector3 characterControllerCenter = SystemDetection.Instance.Avatar.transform.position - xrOrigin.transform.position;
                characterControllerCenter.y = 0.3f;
                // Written to the first CharacterController found under InputDevice.
                SystemDetection.Instance.InputDevice.GetComponentInChildren<CharacterController>().center = characterControllerCenter;
            }
        }

        void Update()
        {
            // Mouse look runs only in mode 2 and only while the right mouse button is held.
            if (Controllers_SetActive && p_Index == 2 && Input.GetMouseButton(1))
            {
                HandleLook();
            }
        }

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so move distances scale
        /// with the physics step.
        /// </summary>
        void FixedUpdate()
        {
            if (!Controllers_SetActive)
                return;

            if (p_Index == 1)
            {   
                // Look runs only when either axis passes the dead zone; e.g. with threshold 0.1,
                // axes (0.05, 0.08) leave the camera still.
                if (Mathf.Abs(lookJoystick.Horizontal) > joystickThreshold ||
                    Mathf.Abs(lookJoystick.Vertical) > joystickThreshold)
                {
                    HandleLook();
                }
                HandleMovement();
            }


            // Mouse look runs in Update, since the mouse gives its movement per frame.
            if (p_Index == 2)
            {
                HandleMovement();
            }

            if(p_Index == 3)
            {
                HandleMovement();
            }
        }

      
        void HandleMovement()
        {
            if (p_Index == 1)
            {
                // Joystick input
                float horizontalInput = movementJoystick.Horizontal;
                float verticalInput = movementJoystick.Vertical;
                // Camera-relative and not normalized: after y is dropped, a camera pitched down
                // 45° leaves forward with length about 0.71, so forward walking slows as the
                // camera tilts.
                Vector3 playerPosition = (playerCamera.transform.forward * verticalInput) + (playerCamera.transform.right * horizontalInput);

                playerPosition.y = 0f;
                if (horizontalInput != 0 || verticalInput != 0)
                {
                    // Player is walking
                    AvatarAnimator.SetBool("isWalking", true);
                    // Reads animator layer 1, so the speed handling below runs only when that
                    // layer is in the Walk state.
                    AnimatorStateInfo stateInfo = AvatarAnimator.GetCurrentAnimatorStateInfo(1);
                    if (stateInfo.IsName("Walk"))
                    {
                        // Only positive vertical input plays Walk forward; backward and purely
                        // sideways input take the rewind branch.
                        if (verticalInput > 0)
                        {
                            AvatarAnimator.speed = 1f;
                        }
                        else
                        {
                            AvatarAnimator.speed = 0f;
                            // With speed frozen at 0, each call steps Walk back by deltaTime in
                            // normalized time and wraps it; e.g. time 0.01 with step 0.02 becomes
                            // 0.99. The step is in clip cycles, so the rewind rate depends on clip
                            // length.
                            AvatarAnimator.Play("Walk", 1, Mathf.Repeat(stateInfo.normalizedTime - Time.deltaTime, 1f));
                        }
                    }
                }
                else
                {
                    AvatarAnimator.SetBool("isWalking", false);
                    // Speed returns to 1 when idle; otherwise the 0 set by the rewind branch would
                    // keep the animator stopped.
                    AvatarAnimator.speed = 1f;
                }
                
                // Calculate movement based on joystick input
                characterController.Move(playerPosition * moveSpeed * Time.deltaTime);

                // After Move, this object's height is forced to 1, discarding any vertical change
                // from the move.
                Vector3 fixedPosition = transform.position;
                fixedPosition.y = 1f; // Set the fixed Y position
                transform.position = fixedPosition;
            }


                if (p_Index == 2)
            {         
                //Keyboard input
                float horizontalInput = Input.GetAxis("Horizontal");
                // GetAxis returns Input Manager values, which by default are smoothed, so input
                // can stay nonzero briefly after keys are released and the walking flag lingers.
                float verticalInput = Input.GetAxis("Vertical");          
                // Forward plus right at full input with a level camera gives length about 1.41, so
                // diagonal walking is faster than straight walking.
                Vector3 playerPosition =  (playerCamera.transform.forward * verticalInput) + (playerCamera.transform.right * horizontalInput);

                playerPosition.y = 0f;
                if (horizontalInput != 0 || verticalInput != 0)
                {
                    //  Player is walking
                    AvatarAnimator.SetBool("isWalking", true);
                    AnimatorStateInfo stateInfo = AvatarAnimator.GetCurrentAnimatorStateInfo(1);
                    if (stateInfo.IsName("Walk"))
                    {
                        if (verticalInput > 0)
                        {
                            AvatarAnimator.speed = 1f;
                        }
                        else
                        {
                            AvatarAnimator.speed = 0f;
                            AvatarAnimator.Play("Walk", 1, Mathf.Repeat(stateInfo.normalizedTime - Time.deltaTime, 1f));
                        }
                    }
                }
                else
                {
                    AvatarAnimator.SetBool("isWalking", false);
                    AvatarAnimator.speed = 1f;
                }
                
                                

                // Calculate movement based on keyboard input
                characterController.Move(playerPosition * moveSpeed * Time.deltaTime);

                Vector3 fixedPosition = transform.position;
                fixedPosition.y = 1f; 
                transform.position = fixedPosition;
            }
            if(p_Index == 3)
            {
                // XR Interface                        

                var continuousMoveProvider = xrOrigin.GetComponent<ActionBasedContinuousMoveProvider>();

                // The provider is looked up on every call; without it or its left-hand action
                // nothing moves and the animator is left as it was.
                if (continuousMoveProvider != null)
                {
                    // Get the input value from the XR Controller's movement input
                    if (continuousMoveProvider.leftHandMoveAction.action != null)
                    {
                        Vector2 moveInput = continuousMoveProvider.leftHandMoveAction.action.ReadValue<Vector2>();

                        // Calculate the movement direction based on the input and transform it to follow the camera's orientation
                        Vector3 moveDirection = (playerCamera.transform.forward * moveInput.y + playerCamera.transform.right * moveInput.x);

                        // Only move on the XZ plane and keep the vertical movement (Y-axis) constant
                        moveDirection.y = 0;

                        // Dead zone on the flattened direction: squared length 0.01 means length
                        // 0.1; e.g. stick (0.05, 0.05) with a level camera gives 0.005 and counts
                        // as idle.
                        if (moveDirection.sqrMagnitude > 0.01f)
                        {
                            // Player is walking
                            AvatarAnimator.SetBool("isWalking", true);
                            AnimatorStateInfo stateInfo = AvatarAnimator.GetCurrentAnimatorStateInfo(1);

                            if (stateInfo.IsName("Walk"))
                            {
                                if (moveInput.y > 0)
                                {
                                    // Avatar is walking forward, play the animation normally
                                    AvatarAnimator.speed = 1f;
                                }
                                else
                                {
                                    // Avatar is walking backward, play the animation reversed
                                    AvatarAnimator.speed = 0f; // Pause the animation
                                    AvatarAnimator.Play("Walk", 1, Mathf.Repeat(stateInfo.normalizedTime - Time.deltaTime, 1f));
                                }
                            }
                        }
                        else
                        {
                            AvatarAnimator.SetBool("isWalking", false);
                            AvatarAnimator.speed = 1f;
                        }

                        // Apply the movement to the character controller
                        if (characterController.enabled)
                        {
                            characterController.Move(moveDirection * moveSpeed * Time.deltaTime);
                        }
                        // Height is pinned even when Move was skipped.
                        Vector3 fixedPosition = transform.position;
                        fixedPosition.y = 1f; // Set the fixed Y position
                        transform.position = fixedPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Only modes 1 and 2 rotate the camera, so in XR mode this does nothing; e.g. lookSpeed 2
        /// with joystick vertical 0.5 lowers xRotation by 1 degree per call until it stops at -45.
        /// </summary>
        void HandleLook()
        {
            if (p_Index == 1)
            {
                // Joystick input
                float horizontalInput = lookJoystick.Horizontal * lookSpeed;
                float verticalInput = lookJoystick.Vertical * lookSpeed;
                yRotation += horizontalInput;
                xRotation -= verticalInput;
                xRotation = Mathf.Clamp(xRotation, -45f, 45f);
                // Overwrites the camera's local rotation with zero roll, replacing any rotation
                // set elsewhere.
                playerCamera.transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0f);               
            }
            if(p_Index == 2)
            {
                // Mouse input
                float mouseX = Input.GetAxis("Mouse X") * lookSpeed;
                float mouseY = Input.GetAxis("Mouse Y") * lookSpeed;
                yRotation += mouseX;
                xRotation -= mouseY;
                xRotation = Mathf.Clamp(xRotation, -45f, 45f);
                playerCamera.transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0f);               
            }
        }

        /// <summary>
        /// Disables the controller so HandleMovement stops calling Move until OnTeleportEnd turns
        /// it back on.
        /// </summary>
        private void OnTeleportBegin(LocomotionSystem locomotionSystem)
        {
            print("Teleport Starts");
            characterController.enabled = false;
        }

        private void OnTeleportEnd(LocomotionSystem locomotionSystem)
        {
            print("Teleport Ends");
            characterController.enabled = true;
        }

        private void OnDestroy()
        {
            // xrOrigin is null outside XR mode, and then there is nothing to unsubscribe.
            var teleportationProvider = xrOrigin != null ? xrOrigin.GetComponent<TeleportationProvider>() : null;
            if (teleportationProvider != null)
            {
                teleportationProvider.beginLocomotion -= OnTeleportBegin;
                teleportationProvider.endLocomotion -= OnTeleportEnd;
            }
        }
    }
}
