/*
 * Runs the game as on Android through the Harness, whose text commands (wait, click, type, drag,
 * move, mouse) drive input and whose Until polls a condition with a time limit and a label. The
 * first test goes end to end: storage permission dialog, login, the store scene, the search
 * field's keyboard and both joysticks. The theory checks when GetPlatformType decides is_VR once
 * the permission dialog is answered. The last two tests build a bare rig with AndroidRig to trace
 * the movement stick's axis options and dead zone and the look stick's threshold; OnAndroid wraps
 * the Android cases and restores the platform setting and XR flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NexusCharacterSystem;
using StoreManeger;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Tests
{
    public class AndroidTests
    {
        /// <summary>Runs the body with UNITY_PLATFORM=Android (and XR as given), restoring both after.</summary>
        static void OnAndroid(Action body, bool xr = false)
        {
            // Set before body builds its Harness, so everything the run creates sees Android; the
            // finally clears it again even when an assertion throws, so later tests run off
            // Android with XR off.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            XRSettings.enabled = xr;
            try { body(); }
            finally { Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); XRSettings.enabled = false; }
        }

        [Fact]
        public void AndroidAsksForStorageThenJoysticksWalkAndLookAndSearchFieldsOpenTheKeyboard() => OnAndroid(() =>
        {
            using var h = new Harness();
            h.Run("wait 0.1");
            // The dialog shows its first queued request, read before write; each Allow grants
            // pending[0] and moves on, so two clicks answer both and the dialog is destroyed.
            Assert.Equal(Permission.ExternalStorageRead, Harness.Find("Permission_Text").GetComponent<Text>().text);
            h.Run("click Permission_Allow", "click Permission_Allow");
            Assert.True(Harness.Find("PermissionDialog") == null && Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite));
            // The 30 bounds the wait; the final argument names what was awaited.
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0 && AvatarDownloader.ins.is_Avatar_Downloaded
                && File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar), 30, "start-up data");
            h.Run("type Input_User admin2", "type Input_Password admin123", "click Btn_Login");
            Harness.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor", what: "ItemsEditor");
            h.Run("wait 1", "click BtnGotoStore");
            Harness.Until(() => SceneManager.GetActiveScene().name == "Supermarket" && Player_references.ins.is_Char_System_Created, 30, "character");
            Assert.Equal(SystemDetection.PlatformType.Android_Device, SystemDetection.Instance.platformType);
            Transform rig = SystemDetection.Instance.InputDevice.transform;
            Assert.Equal("Android_Controller", rig.name);

            // An added item dropdown's search field carries Inputfield_ShowKeyboard: selecting it opens the keyboard.
            h.Run("move Android_Controller 1 1 0 0 -90 0", "mouse 0 960 189", "wait 0.1", "click Show_Add_New_Items_Panel", "click Add_items_DropDown_Btn");
            Assert.False(TouchScreenKeyboard.visible);
            h.Run("type Search corn");
            // Typing into the added row's search field opens the system keyboard with its own text
            // line shown.
            Assert.Equal("corn", Harness.Find("uiItemAddContainer").transform.GetChild(0).GetChild(2).GetComponent<InputField>().text);
            Assert.True(TouchScreenKeyboard.visible && !TouchScreenKeyboard.hideInput);
            h.Run("click Add_items_DropDown_Btn");
            Assert.True(TouchScreenKeyboard.hideInput);

            // The right click closes the panel (movement back on). The right stick turns the camera, the left one walks on
            // its heading (the rig faces -x, the camera turned right of it); releasing either leaves the rig still.
            h.Run("mouse 1 960 189", "wait 0.1", "drag Look_Joystick 50 0", "wait 0.5", "drag Look_Joystick 0 0");
            // A drag of 50 px over the 100 px radius reads 0.5 on x; held 0.5 s it turns the
            // camera right by 10 to 40 degrees.
            Assert.InRange(Camera.main.transform.localEulerAngles.y, 10, 40);
            Vector3 start = rig.position, heading = Camera.main.transform.forward;
            h.Run("drag Movement_Joystick 0 100", "wait 0.5", "drag Movement_Joystick 0 0");
            Vector3 walked = rig.position - start;
            // Dragging 0 100 reads (0, 1), full forward; 0.8 to 1.2 m in 0.5 s means roughly 2
            // m/s.
            Assert.InRange(walked.magnitude, 0.8f, 1.2f);
            Assert.InRange(Vector3.Angle(walked, heading), 0, 1);
            // Dragging back to the centre gives length 0, which is not above the dead zone of 0,
            // so Direction is zero.
            Assert.Equal(Vector2.zero, rig.Find("Movement_Joystick").GetComponent<Joystick>().Direction);
            (Vector3, Quaternion) stopped = (rig.position, Camera.main.transform.localRotation);
            h.Run("wait 0.3");
            // The tuple compares exactly: with both sticks at zero nothing drifts over 0.3 s.
            Assert.Equal(stopped, (rig.position, Camera.main.transform.localRotation));
        });

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void IsVrIsDecidedOneSecondAfterFocusReturnsOnlyWithBothStoragePermissions(bool read, bool write) => OnAndroid(() =>
        {
            using var h = new Harness(null, false);
            var logs = new List<string>();
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += log;
            try
            {
                // Adding GetPlatformType raises the dialog; Deny drops a request without granting
                // it.
                GetPlatformType platform = new GameObject("Platform").AddComponent<GetPlatformType>();
                h.Run((read ? "click Permission_Allow" : "click Permission_Deny"), (write ? "click Permission_Allow" : "click Permission_Deny"), "wait 0.5");
                Assert.Contains(read && write ? "permissions granted." : "permissions denied.", logs);
                // Focus returned with the last answer, 0.5 s ago, and is_VR is still false; 0.7 s
                // later it holds only when both were allowed.
                Assert.False(platform.is_VR);
                h.Run("wait 0.7");
                Assert.Equal(read && write, platform.is_VR);
            }
            finally { Application.logMessageReceived -= log; }
        }, xr: true);

        /// <summary>The Android rig alone: CharMovement on its CharacterController with the two joysticks, the camera,
        /// and SystemDetection's choice (Android_Device, avatar ready).</summary>
        static CharMovement AndroidRig()
        {
            GameObject system = new GameObject("System");
            // As in Unity, a component added to an inactive object is not woken, so the fields set
            // by hand below are what CharMovement finds.
            system.SetActive(false);
            SystemDetection.Instance = system.AddComponent<SystemDetection>();
            SystemDetection.Instance.platformType = SystemDetection.PlatformType.Android_Device;
            SystemDetection.Instance.Avatar = new GameObject("Avatar", typeof(Animator));
            SystemDetection.Instance.is_avatar_ready = true;
            // The tag lets Camera.main find it.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GameObject rig = new GameObject("Android_Controller", typeof(CharacterController));
            // The start point the stick tests compare positions against.
            rig.transform.position = new Vector3(0, 1, 0);
            CharMovement movement = rig.AddComponent<CharMovement>();
            movement.characterController = rig.GetComponent<CharacterController>();
            movement.movementJoystick = new GameObject("Movement_Joystick", typeof(FixedJoystick)).GetComponent<FixedJoystick>();
            movement.lookJoystick = new GameObject("Look_Joystick", typeof(FixedJoystick)).GetComponent<FixedJoystick>();
            // CharMovement turns its controllers on once the avatar is ready; up to 5 is allowed.
            Harness.Until(() => movement.Controllers_SetActive, 5, "avatar ready");
            return movement;
        }

        [Fact]
        public void TheMovementStickKeepsToItsAxisAndIgnoresDragsInsideItsDeadZone()
        {
            using var h = new Harness(null, false);
            CharMovement movement = AndroidRig();
            movement.movementJoystick.AxisOptions = AxisOptions.Vertical;
            movement.movementJoystick.DeadZone = 0.2f;
            // 15 15 over radius 100 is (0.15, 0.15); Vertical drops x, leaving length 0.15, inside
            // the 0.2 dead zone, so the input is zero and the rig neither moves nor walks.
            h.Run("drag Movement_Joystick 15 15", "wait 0.3");
            Assert.Equal(new Vector3(0, 1, 0), movement.transform.position);
            Assert.False(movement.AvatarAnimator.GetBool("isWalking"));
            // 100 100 becomes (0, 1) after the x drop, length exactly 1 so not cut, and the rig
            // walks only along z.
            h.Run("drag Movement_Joystick 100 100", "wait 0.3");
            Assert.True(movement.AvatarAnimator.GetBool("isWalking"));
            Assert.Equal(0, movement.transform.position.x, 3);
            Assert.True(movement.transform.position.z > 0.3f);
            movement.movementJoystick.AxisOptions = AxisOptions.Horizontal;
            float z = movement.transform.position.z;
            // Horizontal keeps (1, 0): x grows, z stays; the final drag zeroes the stick.
            h.Run("drag Movement_Joystick 100 100", "wait 0.3", "drag Movement_Joystick 0 0");
            Assert.Equal(z, movement.transform.position.z, 3);
            Assert.True(movement.transform.position.x > 0.3f);
        }

        [Fact]
        public void TheLookStickTurnsOnlyPastTheThresholdOnEitherAxis()
        {
            using var h = new Harness(null, false);
            CharMovement movement = AndroidRig();
            Transform camera = Camera.main.transform;
            h.Run("drag Look_Joystick 8 -8", "wait 0.3");
            // Deadzone 0 lets (0.08, -0.08) through, yet the camera stays put: that reading is
            // under CharMovement's look threshold.
            Assert.Equal(Quaternion.identity, camera.localRotation);
            // Past it on the vertical axis only: both axes turn (pitch down, and the small yaw with it).
            h.Run("drag Look_Joystick 8 -30", "wait 0.3", "drag Look_Joystick 0 0");
            Vector3 euler = camera.localEulerAngles;
            // (0.08, -0.3) held 0.3 s: pitch down 3 to 15 degrees, yaw 1 to 5.
            Assert.InRange(euler.x, 3, 15);
            Assert.InRange(euler.y, 1, 5);
        }
    }
}
