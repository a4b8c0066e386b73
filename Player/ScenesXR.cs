// The XR parts of the scenes: the XR rig's origin, locomotion, controllers, rays and hands; the Supermarket's
// interaction manager, teleport floor, cart trigger and the button bindings Player_references copies; the login
// menu's XR tools.
using NexusCharacterSystem;
using StoreManeger;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The controllers' input actions, as the XR input actions asset holds them (names without spaces,
        /// so `press` can name them): right Select, Activate; left LeftSelect, LeftActivate, Move.</summary>
        static InputActionAsset XRActions()
        {
            var asset = new InputActionAsset { name = "XRI Default Input Actions" };
            InputActionMap right = asset.AddActionMap("XRI RightHand Interaction");
            right.AddAction("Select");
            right.AddAction("Activate");
            InputActionMap left = asset.AddActionMap("XRI LeftHand Interaction");
            left.AddAction("LeftSelect");
            left.AddAction("LeftActivate");
            asset.AddActionMap("XRI LeftHand Locomotion").AddAction("Move");
            return asset;
        }

        static InputActionProperty Ref(InputActionAsset asset, string map, string action) =>
            new InputActionProperty(InputActionReference.Create(asset.FindActionMap(map).FindAction(action)));

        /// <summary>A controller: its select and activate actions, and a hand model whose animator takes them.</summary>
        static ActionBasedController Controller(GameObject c, InputActionAsset asset, string map, string select, string activate, string hand)
        {
            var controller = c.AddComponent<ActionBasedController>();
            controller.selectAction = Ref(asset, map, select);
            controller.activateAction = Ref(asset, map, activate);
            GameObject model = SceneBuilder.Child(c, hand, typeof(Animator), typeof(AnimateOnInput));
            AnimateOnInput animate = model.GetComponent<AnimateOnInput>();
            animate.animator = model.GetComponent<Animator>();
            animate.animationInputs = new System.Collections.Generic.List<AnimationInput>
            {
                new AnimationInput { animationPropertyName = "Grip", action = controller.selectAction },
                new AnimationInput { animationPropertyName = "Trigger", action = controller.activateAction },
            };
            return controller;
        }

        /// <summary>The XR rig's own parts on the rig Rig() built: the XROrigin (with the CharacterController) carrying
        /// locomotion and InteractSwitch; the right controller with its teleport ray (child 0), pointing ray (child 1),
        /// the teleport button (SwitchRightControllerRays) and the trigger log; the left controller with its ray.</summary>
        static GameObject XRRig(GameObject rig)
        {
            InputActionAsset actions = XRActions();
            XROrigin origin = rig.AddComponent<XROrigin>();
            origin.CameraFloorOffsetObject = rig.transform.Find("Camera Offset").gameObject;
            rig.AddComponent<LocomotionSystem>();
            rig.AddComponent<TeleportationProvider>();
            rig.AddComponent<ActionBasedContinuousMoveProvider>().leftHandMoveAction = Ref(actions, "XRI LeftHand Locomotion", "Move");
            rig.AddComponent<SnapTurnProviderBase>();

            GameObject right = rig.transform.Find("Right Controller").gameObject;
            GameObject teleport = SceneBuilder.Child(right, "Teleport_Interactor", typeof(XRRayInteractor));
            GameObject ray = SceneBuilder.Child(right, "Ray_Interactor", typeof(XRRayInteractor));
            Controller(right, actions, "XRI RightHand Interaction", "Select", "Activate", "Right_Hand");
            right.AddComponent<XRButtonPressWithInputAction>().inputActionAsset = actions;
            InteractSwitch interact = rig.AddComponent<InteractSwitch>();
            interact.TeleportInteract = teleport;
            interact.RayInteract = ray;
            var teleportButton = new InputAction_Events { action = new InputAction("Teleport") };
            teleportButton.OnPress.AddListener(interact.Switcher_On);
            teleportButton.OnRelease.AddListener(interact.Switcher_Off);
            right.AddComponent<SwitchRightControllerRays>().actionEvents.Add(teleportButton);

            GameObject left = rig.transform.Find("Left Controller").gameObject;
            left.AddComponent<XRRayInteractor>();
            Controller(left, actions, "XRI LeftHand Interaction", "LeftSelect", "LeftActivate", "Left_Hand");
            Engine.MarkAsset(rig);
            return rig;
        }

        /// <summary>The login menu's XR tools (hidden off XR): an origin with the XR camera and both controllers; the
        /// login panel follows that camera and a click on Btn_Login sends the right controller a haptic impulse.</summary>
        static void XRLoginParts(SceneBuilder b, SwitchLoginCanvasMode canvasMode)
        {
            InputActionAsset actions = XRActions();
            GameObject tools = b.Obj("XRTools", typeof(XROrigin));
            GameObject offset = SceneBuilder.Child(tools, "Camera Offset");
            tools.GetComponent<XROrigin>().CameraFloorOffsetObject = offset;
            GameObject cam = b.Obj("xrMainCamera", typeof(Camera));
            cam.transform.SetParent(offset.transform, false);
            cam.tag = "MainCamera";
            canvasMode.xrMainCamera = cam.GetComponent<Camera>();
            canvasMode.uiCanvas = new GameObject("uiCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            b.Obj("L_Controller", typeof(XRRayInteractor)).transform.SetParent(tools.transform, false);
            b.Obj("R_Controller", typeof(XRRayInteractor)).transform.SetParent(tools.transform, false);
            Controller(b.Obj("L_Controller"), actions, "XRI LeftHand Interaction", "LeftSelect", "LeftActivate", "Left_Hand");
            ActionBasedController right = Controller(b.Obj("R_Controller"), actions, "XRI RightHand Interaction", "Select", "Activate", "Right_Hand");
            b.Obj("Login_Panel", typeof(UIFollowCamera)).GetComponent<UIFollowCamera>().cameraTransform = cam.transform;
            b.Obj("Btn_Login", typeof(UnityEngine.UI.Button), typeof(UIHapticsHandler)).GetComponent<UIHapticsHandler>().controller = right;
        }

        /// <summary>A binding template: an OnButtonPress whose one entry runs press and release on the named button.</summary>
        static void Binding(GameObject template, string button, UnityEngine.Events.UnityAction press, UnityEngine.Events.UnityAction release)
        {
            var entry = new InputActionWithEvents { action = new InputAction(button) };
            entry.OnPress.AddListener(press);
            if (release != null) entry.OnRelease.AddListener(release);
            (template.GetComponent<OnButtonPress>() ?? template.AddComponent<OnButtonPress>()).actionEvents.Add(entry);
        }

        /// <summary>The Supermarket's XR objects: the interaction manager, the teleport floor, the cart's trigger
        /// (tmpCart) that KeepBasketOnFloor carries, a canvas with its RectTransform, and the button bindings the
        /// controllers get a copy of (right Select picks or selects, Primary toggles the panels; left LeftSelect
        /// gives the cart its body; the origin's Menu opens the settings).</summary>
        static void XRSceneParts(SceneBuilder b)
        {
            b.Obj("XR Interaction Manager", typeof(XRInteractionManager));
            GameObject floor = SceneBuilder.Child(b.Obj("TeleportationArea"), "Floor", typeof(BoxCollider), typeof(TeleportationArea));
            floor.GetComponent<BoxCollider>().size = new Vector3(40, 0.1f, 40);
            floor.transform.localPosition = new Vector3(0, -0.05f, 0);
            GameObject cart = b.Obj("Shopping_Cart");
            BoxCollider inCart = SceneBuilder.Child(cart, "tmpCart", typeof(BoxCollider)).GetComponent<BoxCollider>();
            inCart.size = new Vector3(0.4f, 0.4f, 0.6f);
            inCart.center = new Vector3(0, 0.2f, 0);
            Set(b.Script<KeepBasketOnFloor>(), "basket", cart.transform);
            Canvas canvas = new GameObject("uiCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            b.Script<Player_references>().uiCanvas = b.Script<SwitchCanvasMode>().uiCanvas = canvas;

            UISwitch ui = b.Script<UISwitch>();
            Player_references player = b.Script<Player_references>();
            Binding(b.Obj("Right_Actions"), "Select", () => { ui.Customer_ItemSelecting(); ui.Admin_ItemsSelecting(); }, ui.Customer_ItemRelease);
            Binding(b.Obj("Right_Actions"), "Primary", ui.UISwitching, null);
            Binding(b.Obj("Left_Actions"), "LeftSelect", player.XRCollsionSwitch_Enable, player.XRCollsionSwitch_Disable);
            Binding(b.Obj("XROrigin_Actions"), "Menu", b.Script<User_Settings>().Show_Settings, null);
        }
    }
}
