// The store in XR (UNITY_XR=1) through the Player's scenes, and the rules it rests on.
using System;
using System.IO;
using System.Linq;
using NexusCharacterSystem;
using StoreManeger;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every XR test turns XR on with the XR helper, then logs in and enters the store through
    /// Enter before it checks the rig, the rays, the held item A100 or the admin tools.
    /// </summary>
    public class XRTests
    {
        /// <summary>XR on (and the platform) for one test; off again at the end.</summary>
        sealed class XR : IDisposable
        {
            /// <summary>
            /// Passing null to SetEnvironmentVariable deletes the variable, so only a test that
            /// names a platform, such as Android, runs with one set.
            /// </summary>
            public XR(string platform = null) { XRSettings.enabled = true; Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform); }
            public void Dispose() { XRSettings.enabled = false; Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); }
        }

        /// <summary>Logs in from the start (answering the permission dialog on Android) and enters the store with the XR
        /// rig; a refused login stays in the login menu. atLoad runs as the Supermarket loads.</summary>
        static Harness Enter(string user = "customer", string pass = "shop123", Harness h = null, Action atLoad = null)
        {
            // Passing an existing harness lets a second login run in the same session after a
            // refused one.
            h ??= new Harness();
            // The allow button is clicked twice whenever the permission dialog is present.
            if (Harness.Find("PermissionDialog")) h.Run("click Permission_Allow", "click Permission_Allow");
            // Login waits up to 30 for the store data, the user rows, the downloaded avatar and
            // the default avatar file.
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0
                && AvatarDownloader.ins.is_Avatar_Downloaded && File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar), 30, "start-up data");
            h.Run("wait 1", $"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login", "wait 0.5");
            // If the login menu is still showing its store picker, the second store entry is
            // chosen before shopping starts.
            if (SceneManager.GetActiveScene().name == "LoginMenu" && Harness.Find("Store_Frame").activeSelf) h.Run("pick dropdown_Stores 1", "click Btn_Start_Shopping");
            // A refused login never leaves LoginMenu, so a status containing "cannot" also ends
            // the wait.
            Harness.Until(() => SceneManager.GetActiveScene().name == "Supermarket" || Login.ins.txt_Status.text.Contains("cannot"), what: "Supermarket");
            // The harness is returned still in the login menu, so the caller can read the status
            // or log in again.
            if (SceneManager.GetActiveScene().name != "Supermarket") return h;
            // atLoad runs before the character is created, so a test can move the spawn point
            // before the rig is placed.
            atLoad?.Invoke();
            Harness.Until(() => Player_references.ins.is_Char_System_Created, 30, "character");
            ChargeStore store = UnityEngine.Object.FindObjectOfType<ChargeStore>();
            // The store counts as built once every board has theBoard set and every board and
            // shelf component is disabled.
            Harness.Until(() => store.boards.Length > 0 && store.boards.All(b => b != null && b.theBoard != null && !b.enabled && b.shelves.All(s => !s.enabled)), 30, "store built");
            return h;
        }

        static Transform T(string name) => Harness.Find(name).transform;
        /// <summary>
        /// Held is null once the item has been destroyed.
        /// </summary>
        static GameObject Held => Harness.Find("A100");

        [Fact]
        public void TheStoreInXRFromTheStart()
        {
            using var xr = new XR();
            using (var h = new Harness())
            {
                h.Run("wait 0.5");
                Assert.Equal(RenderMode.WorldSpace, Harness.Find("uiCanvas").GetComponent<Canvas>().renderMode);
                Assert.False(Harness.Find("Main Camera").activeSelf);
                Assert.True(Harness.Find("Btn_Quit").activeSelf);
                Assert.True(Harness.Find("EventSystem").GetComponent<UnityEngine.XR.Interaction.Toolkit.UI.XRUIInputModule>().enabled);
                Assert.True(T("Login_Panel").position.z > 0.1f); // easing toward 2 m before the XR camera
            }

            using Harness s = Enter();
            // The rig stands on the spawn point, the camera offset reset after the teleport; the controllers got their bindings.
            Transform rig = SystemDetection.Instance.InputDevice.transform;
            Assert.Equal("XR_Controller", rig.name);
            // The rig stands on the default spawn point at height 1.
            Assert.Equal(new Vector3(0, 1, 0), rig.position);
            Assert.Equal(1.6f, T("Camera Offset").localPosition.y, 3);
            Assert.NotNull(Harness.Find("Right Controller").GetComponent<OnButtonPress>());
            Assert.Same(T("Ray_Interactor").GetComponent<XRRayInteractor>(), XR_References.instance.rayInteractor_right);
            Canvas canvas = Player_references.ins.uiCanvas;
            Assert.Equal(RenderMode.WorldSpace, canvas.renderMode);
            Assert.Equal(T("Player_Tools"), canvas.transform.parent);
            // A scale of 0.001 with a 500-unit width gives the canvas its width in metres.
            Assert.Equal(0.001f, canvas.transform.localScale.x, 5);
            Assert.Equal(500, canvas.GetComponent<RectTransform>().sizeDelta.x, 1); // half a metre wide
            Assert.Equal(new Vector3(0, 0, 0.9f), T("Shopping_Cart").position); // on the floor before the camera

            // The teleport button swaps the rays; the trigger logs.
            s.Run("press Teleport");
            // While Teleport is held, the teleport ray replaces the pointing ray.
            Assert.True(Harness.Find("Teleport_Interactor").activeSelf);
            Assert.False(Harness.Find("Ray_Interactor").activeSelf);
            // After Teleport is released and Activate is clicked, the pointing ray is back.
            s.Run("release Teleport", "wait 0.2", "press Activate", "release Activate");
            Assert.True(Harness.Find("Ray_Interactor").activeSelf);
            Assert.False(Harness.Find("Teleport_Interactor").activeSelf);

            // Point at the coffee on board 1's top shelf, take it, drop it in the cart.
            s.Run("move Ray_Interactor 0 1.45 0.5", "press Select", "wait 0.1");
            // Selecting at (0, 1.45, 0.5) takes the coffee, whose code is A100.
            Assert.Equal("Coffee -Ex C", Customer_Control.ins.txt_Item_Name.text);
            Assert.Equal(T("Ray_Interactor").position, Held.transform.position);
            // While an item is held, snap turning is off and the right hand's Grip is 1.
            Assert.False(rig.GetComponent<SnapTurnProviderBase>().enabled);
            Assert.Equal(1, T("Right_Hand").GetComponent<Animator>().GetFloat("Grip"));
            s.Run("move Ray_Interactor 0 0.2 0.9", "wait 0.1");
            // At (0, 0.2, 0.9) the item is over the cart, which stands at (0, 0, 0.9), so it turns
            // green.
            Assert.Equal(Color.green, Held.GetComponent<MeshRenderer>().material.color);
            s.Run("release Select", "wait 0.1");
            Assert.True(rig.GetComponent<SnapTurnProviderBase>().enabled);
            Assert.Equal(Color.white, Held.GetComponent<MeshRenderer>().material.color);
            // The cart list now holds a single row, with code A100.
            Assert.Equal(new[] { "A100" }, T("_Container").Cast<Transform>().Select(r => r.Find("Code").GetComponent<UnityEngine.UI.Text>().text));

            // The left grip gives the cart a body; the left stick walks.
            s.Run("press LeftSelect");
            // Holding the left grip adds a Rigidbody of mass 50 to the cart; releasing the grip
            // removes it.
            Assert.Equal(50, T("Shopping_Cart").GetComponent<Rigidbody>().mass);
            s.Run("release LeftSelect", "value Move 0 1", "wait 0.5", "value Move 0 0");
            Assert.Null(T("Shopping_Cart").GetComponent<Rigidbody>());
            // Half a second of forward stick moves the rig along +z while its height stays 1.
            Assert.True(rig.position.z > 0.5f);
            Assert.Equal(1, rig.position.y, 3);
        }

        [Fact]
        public void ARigSpawnedAwayFromTheOriginStandsThereWithTheAvatarUnderIt()
        {
            using var xr = new XR();
            using Harness h = Enter(atLoad: () => SystemDetection.Instance.SpwanPoint.position = new Vector3(2, 1, 3));
            Transform rig = SystemDetection.Instance.InputDevice.transform;
            // The spawn point set in atLoad is where the rig ends up.
            Assert.Equal(new Vector3(2, 1, 3), rig.position);
            CharacterController body = rig.GetComponentInChildren<CharacterController>();
            Assert.Equal(new Vector3(0, 0.3f, 0), body.center); // the avatar stands under the rig
            Assert.True(body.enabled); // on again after the spawn teleport
        }

        [Fact]
        public void AnItemLetGoAfterLeavingTheCartIsDestroyedAndNotAdded()
        {
            using var xr = new XR();
            using Harness h = Enter();
            h.Run("move Ray_Interactor 0 1.45 0.5", "press Select", "wait 0.1", "move Ray_Interactor 0 0.2 0.9", "wait 0.1");
            Assert.Equal(Color.green, Held.GetComponent<MeshRenderer>().material.color);
            h.Run("move Ray_Interactor 0 1 0 90 0 0", "wait 0.1");
            // Turned 90 degrees away from the cart, the item goes back to white.
            Assert.Equal(Color.white, Held.GetComponent<MeshRenderer>().material.color);
            h.Run("release Select", "wait 0.1");
            // Let go outside the cart, the item is destroyed, no row is added and the item panel
            // stays hidden.
            Assert.Null(Held);
            Assert.Equal(0, T("_Container").childCount);
            Assert.False(Basket_Items.ins.Item_Info_Panel.activeSelf);
            Assert.Equal("", Basket_Items.ins._Cart_Item_Name);
        }

        [Fact]
        public void TheTeleportButtonKeepsThePointingRayWhileItHoldsSomething()
        {
            using var xr = new XR();
            using Harness h = Enter();
            h.Run("move Ray_Interactor 0 1.45 0.5", "press Select", "wait 0.1", "press Teleport", "wait 0.1");
            // Pressing Teleport while holding the item keeps the pointing ray, and the item stays
            // on it.
            Assert.True(Harness.Find("Ray_Interactor").activeSelf);
            Assert.False(Harness.Find("Teleport_Interactor").activeSelf);
            Assert.Equal(T("Ray_Interactor").position, Held.transform.position);
            h.Run("release Teleport", "wait 0.2", "release Select", "wait 0.1", "press Teleport");
            Assert.Null(Held); // the release over the shelf made no second copy
            // Once nothing is held, Teleport swaps the rays as usual.
            Assert.False(Harness.Find("Ray_Interactor").activeSelf);
            Assert.True(Harness.Find("Teleport_Interactor").activeSelf);
        }

        [Fact]
        public void TheControllersShareTheTemplatesActionsAndEventsAndAPressRunsThemOnce()
        {
            using var xr = new XR();
            using Harness h = Enter();
            OnButtonPress template = Harness.Find("Left_Actions").GetComponent<OnButtonPress>();
            InputActionWithEvents copy = Harness.Find("Left Controller").GetComponent<OnButtonPress>().actionEvents.Single();
            // The controller's entry holds the same action and event objects as the template's,
            // not copies.
            Assert.Same(template.actionEvents[0].action, copy.action);
            Assert.Same(template.actionEvents[0].OnPress, copy.OnPress);
            int presses = 0;
            copy.OnPress.AddListener(() => presses++);
            h.Run("press LeftSelect", "release LeftSelect");
            // A press and release calls the listener exactly once.
            Assert.Equal(1, presses);
            // Destroying the template takes its own handlers off the shared action, so nothing runs a press any more.
            UnityEngine.Object.DestroyImmediate(template);
            // The action is re-enabled so that an unchanged count comes from the removed handlers
            // and not from a disabled action.
            copy.action.Enable();
            h.Run("press LeftSelect");
            Assert.Equal(1, presses);
            // The cart gets no Rigidbody either, so the grip's handler did not run.
            Assert.Null(T("Shopping_Cart").GetComponent<Rigidbody>());
        }

        [Fact]
        public void TheSuperAdminIsRefusedAndTheStoreAdminSelectsAShelfWithTheRay()
        {
            // Here the platform is set to Android, so the permission dialog may appear.
            using var xr = new XR("Android");
            using Harness h = Enter("super", "super123");
            // The super admin is refused, which leaves the harness in the login menu for the next
            // login.
            Assert.Equal("Super admin cannot run in this mode", Login.ins.txt_Status.text);
            Enter("admin2", "admin123", h);
            Assert.True(Switch_Mode.isAdmin);
            // The admin tools use the right-hand ray.
            Assert.Same(XR_References.instance.rayInteractor_right, Admin_Control.ins.rayInteractor);
            // Store 2, board 1 (at x -1.5, turned 90): its middle shelf holds the gift card (a 2D image) and the coffee.
            h.Run("move Ray_Interactor 0 1 0 0 -90 0", "wait 0.1");
            // Pointing at a shelf turns on its Selection child.
            Assert.True(Harness.Find("Shelf_2").transform.Find("Selection").gameObject.activeSelf);
            h.Run("press Select", "release Select");
            Assert.True(AdminItemUI.ins.Admin_Panel.activeSelf);
            // Selecting the shelf opens the admin panel with its items in shelf order: B201, then
            // A100.
            Assert.Equal(new[] { "B201", "A100" }, AdminItemUI.ins.Container.transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("Shelf 2", Admin_Control.ins.txt_Shelf_Name.text);
        }
    }
}
