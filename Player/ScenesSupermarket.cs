// The Supermarket scene as a blank placeholder built in code: the store, its boards and shelves, the character system
// with its rigs, the cart, settings and admin panels.
using System;
using System.Reflection;
using NexusCharacterSystem;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        static void Supermarket()
        {
            var b = new SceneBuilder();
            Common(b);

            // The character system: child 0 the scene camera (hidden when a rig spawns), child 1 the spawn point; the
            // rig it spawns is its third child, which Player_references waits for.
            GameObject system = b.Obj("CharacterSystem", typeof(ControllerReferences));
            b.Obj("Main Camera").transform.SetParent(system.transform, false);
            GameObject spawn = SceneBuilder.Child(system, "SpwanPoint");
            spawn.transform.position = new Vector3(0, 1, 0);
            SystemDetection detection = b.Script<SystemDetection>("CharacterSystem");
            detection.SpwanPoint = spawn.transform;
            Set(detection, "Controllers", new Controllers { PC_Controller = Rig(b, "PC_Controller", false), Android_Controller = Rig(b, "Android_Controller", true), XR_Controller = XRRig(Rig(b, "XR_Controller", false)) });

            // The basket the player carries: its handles hold the hands, its base opens the doors.
            GameObject cart = b.Obj("Shopping_Cart", typeof(BoxCollider));
            cart.transform.SetParent(b.Obj("Player_Tools").transform, false);
            b.Obj("Right_Basket_Handle").transform.SetParent(cart.transform, false);
            b.Obj("Left_Basket_Handle").transform.SetParent(cart.transform, false);
            SceneBuilder.Child(cart, "Cart_Base", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.6f);
            b.Obj("Btn_ShowShoppingCart", typeof(Button)).SetActive(false);

            ChargeStore store = b.Script<ChargeStore>();
            store.StorePrefabs = new[] { StorePrefab(b, "Store_1"), StorePrefab(b, "Store_2") };
            store.boardPrefabs = new[] { BoardPrefab(b, "Board_1") };
            b.Script<AssetsDownloader>();
            b.Script<Switch_Mode>();
            b.Script<Player_references>();
            b.Script<StoreDataUploader>();
            b.Script<Basket_Updates>();

            // The cart panel: rows, the order note and the cover shown while sending.
            GameObject cartPanel = Panel(b, "Cart_Panel", false);
            Under(b, cartPanel, "_Container");
            b.Obj("Check_Out_btn", typeof(Button)).transform.SetParent(cartPanel.transform, false);
            b.Obj("Input_Note", typeof(TMP_InputField)).transform.SetParent(cartPanel.transform, false);
            Buttons(b, cartPanel, "Check_Out_Order");
            GameObject cover = Panel(b, "Cart_Panel_Cover", false);
            cover.transform.SetParent(cartPanel.transform, false);
            SceneBuilder.Child(cover, "txt_Cover", typeof(Text));
            Under(b, cover, "Tick_Img", "Error_Img", "Load_Img");
            GameObject info = Panel(b, "Item_Info_Panel", false);
            Under(b, info, "txt_Item_Name", "txt_Item_Price", "txt_Item_Desc");
            b.Obj("Img_Item_Thumb", typeof(RawImage)).transform.SetParent(info.transform, false);
            Under(b, info, "Btn_Add_To_Cart");
            Basket_Items basket = b.Script<Basket_Items>();
            basket.Cart_Item_Prefab = b.Prefab("Cart_Item", p =>
            {
                string[] parts = { "Price", "Quantity", "Thumb", "Name", "Plus", "Minus", "Remove", "Line", "Code" };
                foreach (string part in parts) SceneBuilder.Child(p, part, typeof(Text));
            });
            b.Script<Customer_Control>();
            UISwitch uiSwitch = b.Script<UISwitch>();
            b.Obj("Btn_ShowShoppingCart").GetComponent<Button>().onClick.AddListener(uiSwitch.UISwitching);
            b.Script<SendOrder>();

            // Settings: the lights under _Lighting are what the warm light tints.
            GameObject settings = Panel(b, "Settings_Panel", false);
            Under(b, settings, "Light_Toggle", "Light_W_RP", "Light_W_Temp", "Light_Local", "togglePerformant", "toggleBalanced",
                "toggleHighFidelity", "renderScaleSlider", "txt_Render_Scale", "Btn_Close", "Btn_Logout");
            Buttons(b, settings, "Change_Settings");
            foreach (string light in new[] { "Light_1", "Light_2" }) SceneBuilder.Child(b.Obj("_Lighting"), light, typeof(Light));
            Under(b, b.Obj("Tutorial_Frame"), "Tutorial_Img", "Tutorial_Img_VR", "Img_Toggle");
            foreach (string hidden in new[] { "Tutorial_Frame", "Tutorial_Img", "Tutorial_Img_VR" }) b.Obj(hidden, typeof(Image)).SetActive(false);
            b.Script<User_Settings>();

            // Admin: the shelf's items as elements (with followers), the add and change panels.
            GameObject admin = Panel(b, "Admin_Panel", false);
            GameObject container = new GameObject("Container", typeof(RectTransform), typeof(RowLayout));
            container.transform.SetParent(admin.transform, false);
            Under(b, admin, "Follower_Parent", "txt_Board_Name", "txt_Shelf_Name", "txt_Shelf_Section_Num");
            Buttons(b, admin, "Show_Add_New_Items_Panel", "Update_Data_Locally");
            GameObject add = Panel(b, "Add_Items_Panel", false);
            GameObject addContainer = new GameObject("uiItemAddContainer", typeof(RectTransform));
            addContainer.transform.SetParent(add.transform, false);
            b.Obj("Preview_Img2", typeof(RawImage)).transform.SetParent(add.transform, false);
            Buttons(b, add, "Add_items_DropDown_Btn", "Update_admin_panel_items");
            GameObject change = Panel(b, "Change_Items_Panel", false);
            GameObject itemDropdown = b.Obj("Ch_Item_Dropdown", typeof(Image), typeof(Dropdown), typeof(ItemSearch));
            Dropdown(itemDropdown);
            Under(b, change, "Ch_Item_Dropdown", "Ch_Type_Dropdown");
            b.Obj("Preview_Img", typeof(RawImage)).transform.SetParent(change.transform, false);
            Buttons(b, change, "Preview_Item", "Apply_Item_Changes");
            AdminItemUI adminUI = b.Script<AdminItemUI>();
            adminUI.Container = container;
            adminUI.Content_Rect = (RectTransform)container.transform;
            adminUI.uiItemAddContainer = addContainer;
            adminUI.dropdown_Rect = (RectTransform)addContainer.transform;
            adminUI.uiElementPrefab = b.Prefab("Admin_Item", p =>
            {
                p.tag = "Admin_Item";
                SceneBuilder.Child(p, "Thumb", typeof(RawImage));
                SceneBuilder.Child(p, "Btn_Delete", typeof(Button));
            }, typeof(RectTransform), typeof(Image), typeof(Button));
            adminUI.uiElementPrefab_Follower = b.Prefab("Admin_Item_Follower", p => SceneBuilder.Child(p, "Thumb", typeof(RawImage)), typeof(RectTransform));
            adminUI.uiItemPrefab = b.Prefab("Item_Dropdown", Dropdown, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            b.Script<Admin_Control>();

            b.Script<SwitchCanvasMode>();
            b.Script<KeepBasketOnFloor>();
            XRSceneParts(b);
            b.Fill();
            // References the code sets itself once the rig exists stay empty, as in the scene file.
            Unfill(b.Script<Player_references>(), "systemDetection", "charMovement", "characterController", "IKRig", "mainCamera", "xrOrigin", "xrInteractionManager");
            Unfill(detection, "Avatar", "InputDevice");
            Unfill(b.Script<Admin_Control>(), "rayInteractor");
            Unfill(b.Script<ItemSearch>("Ch_Item_Dropdown"), "searchInputField", "dropdown");
            Unfill(b.Script<KeepBasketOnFloor>(), "mainCamera");
            // The quality toggles form a toggle group: one turning on turns the others off first.
            User_Settings settingsUI = b.Script<User_Settings>();
            Toggle[] quality = { settingsUI.togglePerformant, settingsUI.toggleBalanced, settingsUI.toggleHighFidelity };
            foreach (Toggle t in quality) t.onValueChanged.AddListener(on => { if (on) foreach (Toggle other in quality) if (other != t) other.isOn = false; });
            Keyboard(b);
            b.Wire();
        }

        /// <summary>A rig SystemDetection spawns: camera under an offset, the two controllers, CharController and
        /// CharMovement on its root with the CharacterController they move (tagged Player for the doors).</summary>
        static GameObject Rig(SceneBuilder b, string name, bool joysticks) => b.Prefab(name, p =>
        {
            p.tag = "Player";
            GameObject offset = SceneBuilder.Child(p, "Camera Offset");
            offset.transform.localPosition = new Vector3(0, 0.75f, 0);
            SceneBuilder.Child(offset, "Main Camera", typeof(Camera), typeof(UniversalAdditionalCameraData)).tag = "MainCamera";
            SceneBuilder.Child(p, "Right Controller").transform.localPosition = new Vector3(0.25f, 0.3f, 0.3f);
            SceneBuilder.Child(p, "Left Controller").transform.localPosition = new Vector3(-0.25f, 0.3f, 0.3f);
            CharMovement movement = p.GetComponent<CharMovement>();
            movement.characterController = p.GetComponent<CharacterController>();
            if (!joysticks) return;
            movement.movementJoystick = SceneBuilder.Child(p, "Movement_Joystick", typeof(FixedJoystick)).GetComponent<FixedJoystick>();
            movement.lookJoystick = SceneBuilder.Child(p, "Look_Joystick", typeof(FixedJoystick)).GetComponent<FixedJoystick>();
        }, typeof(CharacterController), typeof(CharController), typeof(CharMovement));

        /// <summary>A store building: its entrance doors (closed at 90 degrees) open when the player or the cart enters
        /// their trigger.</summary>
        static GameObject StorePrefab(SceneBuilder b, string name) => b.Prefab(name, p =>
        {
            GameObject doors = SceneBuilder.Child(p, "Doors", typeof(BoxCollider), typeof(Open_Doors));
            doors.transform.localPosition = new Vector3(2, 1, 0);
            BoxCollider trigger = doors.GetComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.4f, 2.5f, 6f);
            Open_Doors open = doors.GetComponent<Open_Doors>();
            open.Left_Door = SceneBuilder.Child(doors, "Left_Door");
            open.Right_Door = SceneBuilder.Child(doors, "Right_Door");
            open.Left_Door.transform.localEulerAngles = open.Right_Door.transform.localEulerAngles = new Vector3(0, 90, 0);
        });

        /// <summary>A board: ChargeBoard (off until ChargeStore turns it on) over three shelves two levels below it, each
        /// 1.2 x 0.4 x 0.5 with its collider (on in admin mode), tagged Shelf, and its selection cube.</summary>
        static GameObject BoardPrefab(SceneBuilder b, string name) => b.Prefab(name, p =>
        {
            GameObject rows = SceneBuilder.Child(p, "Shelves");
            var shelves = new ChargeShelf[3];
            for (int i = 0; i < shelves.Length; i++)
            {
                GameObject s = SceneBuilder.Child(rows, "Shelf_" + (i + 1), typeof(BoxCollider), typeof(ChargeShelf), typeof(Selection_Cube));
                s.tag = "Shelf";
                s.transform.localPosition = new Vector3(-0.6f, 0.3f + 0.5f * i, 0);
                BoxCollider box = s.GetComponent<BoxCollider>();
                box.size = new Vector3(1.2f, 0.4f, 0.5f);
                box.center = box.size / 2;
                shelves[i] = s.GetComponent<ChargeShelf>();
                shelves[i].enabled = false;
                shelves[i].demoShelfNumber = i;
                shelves[i].theShelf = new Shelf { w = "1.2", h = "0.4", d = "0.5", itemsids = new string[0] };
                shelves[i].shelfSections = new ShelfSection[0];
                GameObject cube = SceneBuilder.Child(s, "Selection");
                cube.transform.localPosition = box.center;
                cube.SetActive(false);
                s.GetComponent<Selection_Cube>().childObject = cube.transform;
            }
            ChargeBoard board = p.GetComponent<ChargeBoard>();
            board.enabled = false;
            board.shelves = shelves;
            board.maxShelves = shelves.Length;
        }, typeof(ChargeBoard));

        /// <summary>A dropdown's parts: caption, arrow, and at index 2 the search field ItemSearch reads.</summary>
        static void Dropdown(GameObject d)
        {
            d.GetComponent<Dropdown>().captionText = SceneBuilder.Child(d, "Label", typeof(Text)).GetComponent<Text>();
            d.GetComponent<Dropdown>().targetGraphic = d.GetComponent<Image>();
            SceneBuilder.Child(d, "Arrow", typeof(Image));
            SceneBuilder.Child(d, "Search", typeof(InputField));
        }

        static GameObject Panel(SceneBuilder b, string name, bool active)
        {
            GameObject p = b.Obj(name);
            p.SetActive(active);
            return p;
        }

        /// <summary>Puts the named scene objects (made when missing) under parent, in that order.</summary>
        static void Under(SceneBuilder b, GameObject parent, params string[] names)
        {
            foreach (string n in names) b.Obj(n).transform.SetParent(parent.transform, false);
        }

        /// <summary>Buttons for the methods Wire connects, placed in their panel.</summary>
        static void Buttons(SceneBuilder b, GameObject parent, params string[] methods)
        {
            foreach (string m in methods) b.Obj(m, typeof(Button)).transform.SetParent(parent.transform, false);
        }

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>Empties references the code assigns at run time, removing the placeholders Fill made for them.</summary>
        static void Unfill(Component c, params string[] fields)
        {
            foreach (string f in fields)
            {
                FieldInfo field = c.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                GameObject placeholder = field.GetValue(c) is Component k && k ? k.gameObject : field.GetValue(c) as GameObject;
                if (placeholder && placeholder.name == f) Object.DestroyImmediate(placeholder);
                field.SetValue(c, null);
            }
        }

        // Stand-in for Unity's horizontal layout group: children 150 apart in sibling order (DraggableElement compares their x).
        class RowLayout : MonoBehaviour
        {
            void LateUpdate()
            {
                int i = 0;
                foreach (Transform child in transform) child.localPosition = new Vector3(150 * i++, 0, 0);
            }
        }
    }
}
