/*
 * Runs the Supermarket scene end to end: entering a store builds its boards and shelves from the
 * layout and downloads their assets, the desktop rig walks, looks and opens doors, items go into
 * the cart and are ordered, settings and the basket persist across a logout, and an admin edits
 * shelves that are then saved and uploaded. Enter logs in from the LoginMenu; admins reach the
 * store through the ItemsEditor and customers by picking a store. Enter then waits for the scene,
 * for Built and for the character system. Further tests pin single rules: culture-proof sizes,
 * assets loaded from disk, platform detection, reverse walking, basket entries, failed orders and
 * the render scale range.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using NexusCharacterSystem;
using StoreManeger;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using URP = UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset;

namespace Tests
{
    public class SupermarketTests
    {
        /// <summary>Logs in from the start and enters the store; waits until every board has filled its shelves.</summary>
        static Harness Enter(string user = "customer", string pass = "shop123", int store = 1, Harness h = null)
        {
            // Passing a Harness in lets a test edit the server's files before logging in.
            h ??= new Harness();
            // Up to 30 seconds, and the default avatar must already be saved locally before the
            // login is typed.
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0
                && AvatarDownloader.ins.is_Avatar_Downloaded && File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar), 30, "start-up data");
            h.Run($"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login");
            Harness.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor" || Harness.Find("Store_Frame").activeSelf, what: "login");
            // Admins land in the ItemsEditor and go to the store from there; customers pick a
            // store and start shopping.
            if (SceneManager.GetActiveScene().name == "ItemsEditor")
                h.Run("wait 1", "click BtnGotoStore");
            else
                h.Run($"pick dropdown_Stores {store}", "click Btn_Start_Shopping");
            Harness.Until(() => SceneManager.GetActiveScene().name == "Supermarket", what: "Supermarket");
            Harness.Until(Built, 30, "store built");
            Harness.Until(() => Player_references.ins.is_Char_System_Created, what: "character");
            return h;
        }

        static bool Built()
        {
            // A board counts as built only when it holds its layout board and is disabled, and
            // when each layout shelf index i holds a ChargeShelf with that same layout shelf,
            // disabled.
            ChargeStore s = Object.FindObjectOfType<ChargeStore>();
            return s.boards.Length > 0 && s.boards.All(b => b != null && b.theBoard != null && !b.enabled
                && Enumerable.Range(0, b.theBoard.shelves.Length).All(i => b.shelves[i].theShelf == b.theBoard.shelves[i] && !b.shelves[i].enabled));
        }

        /// <summary>
        /// Zero-based indexes into ChargeStore.boards and their shelves: Shelf(0, 1) is the first
        /// board's middle shelf.
        /// </summary>
        static ChargeShelf Shelf(int board, int shelf) => Object.FindObjectOfType<ChargeStore>().boards[board].shelves[shelf];
        /// <summary>
        /// Names of the shelf's children ending in -Group, one for each placed item, in child
        /// order.
        /// </summary>
        static string[] Groups(ChargeShelf s) => s.transform.Cast<Transform>().Select(t => t.name).Where(n => n.EndsWith("-Group")).ToArray();
        /// <summary>
        /// The transform of whichever rig SystemDetection chose, so tests move and read the player
        /// through it.
        /// </summary>
        static Transform Rig => SystemDetection.Instance.InputDevice.transform;

        [Fact]
        public void EnteringAStoreBuildsItsBoardsAndShelvesFromTheLayout()
        {
            using Harness h = Enter();
            Assert.Equal("Store_1", Login.ins.Selected_Store);
            Assert.Equal(1, StoreData.ins.selected_store_id);
            Assert.Equal("Store_1(Clone)", Harness.Find("StoreGroup").transform.GetChild(0).name);
            Transform boards = Harness.Find("boardsGroup").transform;
            Assert.Equal(2, boards.childCount);
            // The two boards of store 1 stand at z 2 and z -2; the first is turned 180 degrees.
            Assert.Equal(new Vector3(0, 0, 2), boards.GetChild(0).position);
            Assert.Equal(180, boards.GetChild(0).localEulerAngles.y, 3);
            Assert.Equal(new Vector3(0, 0, -2), boards.GetChild(1).position);
            // Item groups follow the layout's order on each shelf, so the second board lists A101
            // before A100.
            Assert.Equal(new[] { "A100-Group", "A101-Group" }, Groups(Shelf(0, 0)));
            Assert.Equal(new[] { "B200-Group" }, Groups(Shelf(0, 1)));
            Assert.Equal(new[] { "A101-Group", "A100-Group" }, Groups(Shelf(1, 0)));
            Assert.Empty(Groups(Shelf(1, 2)));
            // Entering the store saves its bundles, images and thumbs in the local asset folders.
            foreach (string file in new[] { "Bundles/A100.bundle", "Bundles/A101.bundle", "Images/B200.png", "Thumbs/A100.png", "Thumbs/B200.png" })
                Assert.True(File.Exists(StoreDirectory.LocalAssetsPath + file), file);
        }

        [Fact]
        public void TheDesktopRigWalksLooksAndOpensTheDoors()
        {
            using Harness h = Enter();
            // On this platform the desktop controller is chosen.
            Assert.Equal(SystemDetection.PlatformType.PC_Device, SystemDetection.Instance.platformType);
            Assert.Equal("PC_Controller", Rig.name);
            Assert.False(Harness.Find("CharacterSystem").transform.GetChild(0).gameObject.activeSelf);
            GameObject avatar = SystemDetection.Instance.Avatar;
            Assert.NotNull(avatar.transform.Find("mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Neck/mixamorig:Head"));
            // The avatar gets one rig layer, and its head is what the constraint drives.
            Assert.Equal(1, avatar.GetComponent<RigBuilder>().layers.Count);
            Assert.Equal("mixamorig:Head", avatar.GetComponentInChildren<MultiParentConstraint>().data.constrainedObject.name);
            IKTargetFollowVRRig follow = avatar.GetComponent<IKTargetFollowVRRig>();
            Assert.Equal(Harness.Find("Right_Basket_Handle").transform, follow.rightHand.vrTarget);
            // On the desktop rig the right hand follows the basket handle at full weight, and the
            // player's tools hang under the avatar.
            Assert.Equal((1f, avatar.transform), (Rig.GetComponent<CharController>().Right_Hand_Weight, Harness.Find("Player_Tools").transform.parent));
            Assert.True(Harness.Find("Btn_ShowShoppingCart").activeSelf);
            Assert.False(Harness.Find("Mirror").activeSelf);

            Vector3 start = Rig.position;
            // A Vertical axis of 1 held for one second moves the rig about 2 metres along z, with
            // no sideways drift, at a height of 1.
            h.Run("axis Vertical 1", "wait 1");
            Assert.True(avatar.GetComponent<Animator>().GetBool("isWalking"));
            h.Run("axis Vertical 0", "wait 0.1");
            Vector3 moved = Rig.position - start;
            Assert.InRange(moved.z, 1.8f, 2.2f);
            Assert.Equal(0, moved.x, 2);
            Assert.Equal(1, Rig.position.y, 3);
            Assert.False(avatar.GetComponent<Animator>().GetBool("isWalking"));
            Assert.Equal(0, avatar.transform.position.y, 2);
            // The head's IK target stands 0.05 behind its camera target along z.
            Assert.Equal(follow.head.vrTarget.position.z - 0.05f, follow.head.ikTarget.position.z, 2);
            // The IK hints stand where they were put relative to the avatar.
            Vector3 hint = avatar.transform.InverseTransformPoint(Harness.Find("RightHand_hint").transform.position);
            // The y is rounded to 3 decimals before the tuple comparison; x and z are compared
            // exactly.
            Assert.Equal((0.5f, -0.5f, -0.5f), (hint.x, (float)System.Math.Round(hint.y, 3), hint.z));

            Transform cam = Camera.main.transform;
            // Without the right mouse button the Mouse Y axis leaves the camera pitch at 0; with
            // the button held it ends at 45 degrees.
            h.Run("axis Mouse Y -30", "wait 0.2");
            Assert.Equal(0, cam.localEulerAngles.x, 1);
            h.Run("mouse 1 960 540", "wait 0.2", "axis Mouse Y 0");
            Assert.Equal(45, cam.localEulerAngles.x, 1);

            Transform door = Harness.Find("Left_Door").transform;
            // Strafing right for one second brings the rig near the door; the door angle is
            // checked once it is close to open and again, exactly, half a second later.
            h.Run("axis Horizontal 1", "wait 1", "axis Horizontal 0", "wait 1");
            Assert.InRange(door.localEulerAngles.y, 0, 10);
            h.Run("wait 0.5");
            Assert.Equal(0, door.localEulerAngles.y % 360, 1); // fully open

            // The mouse turns the view once a frame while the right button is held, whatever the physics steps.
            float yaw = cam.localEulerAngles.y;
            Input.SetAxis("Mouse X", 1);
            // The right button is set again on each of the 30 frames; a Mouse X of 1 turns the
            // view 2 degrees a frame, 60 in all.
            for (int i = 0; i < 30; i++) { Input.SetMouse(1, new Vector3(960, 540, 0)); Harness.Frame(); }
            Input.SetAxis("Mouse X", 0);
            Assert.Equal(yaw + 60, cam.localEulerAngles.y, 1);
        }

        static string Text(string name) => Harness.Find(name).GetComponent<Text>().text;
        /// <summary>
        /// Each cart row is summarized by its children 0, 1, 3 and 8: price, quantity, name and
        /// code, as in "$3.35 2 Coffee -Ex C A100".
        /// </summary>
        static string[] Rows() => Harness.Find("_Container").transform.Cast<Transform>()
            .Select(r => string.Join(" ", new[] { 0, 1, 3, 8 }.Select(i => r.GetChild(i).GetComponent<Text>().text))).ToArray();
        static JsonNode Server(Harness h, string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(h.ServerData, file)));
        /// <summary>
        /// The basket of the first user row on the server, which is the customer's.
        /// </summary>
        static string Basket(Harness h) => Server(h, "db/users.json")["rows"][0]["basket"].ToString();
        // The screen points of store 1's middle and top shelves on board 1 (ahead of the spawn point): A100 and B200.
        static readonly string[] AddCoffee = { "mouse 0 960 350", "wait 0.1", "click Btn_Add_To_Cart", "wait 0.1" };
        /// <summary>
        /// Like AddCoffee, but aimed at the top shelf's poster.
        /// </summary>
        static readonly string[] AddPoster = { "mouse 0 960 80", "wait 0.1", "click Btn_Add_To_Cart", "wait 0.1" };

        [Fact]
        public void ShoppingFillsTheCartAndCheckingOutSendsTheOrder()
        {
            using Harness h = Enter();
            // Clicking an item opens its info panel with name, price and description.
            h.Run("mouse 0 960 350", "wait 0.1");
            Assert.True(Harness.Find("Item_Info_Panel").activeSelf);
            Assert.Equal(new[] { "Coffee -Ex C", "$3.35", "Ground coffee jar" }, new[] { Text("txt_Item_Name"), Text("txt_Item_Price"), Text("txt_Item_Desc") });
            // One add here and one in AddCoffee give the coffee a quantity of 2.
            h.Run("click Btn_Add_To_Cart", "wait 0.1");
            h.Run(AddCoffee); h.Run(AddPoster);
            Assert.False(Harness.Find("Cart_Panel").activeSelf);
            h.Run("click Btn_ShowShoppingCart");
            Assert.True(Harness.Find("Cart_Panel").activeSelf);
            // The cart stays hidden until its button is pressed.
            Assert.Equal(new[] { "$3.35 2 Coffee -Ex C A100", "$5.00 1 Summer Poster B200" }, Rows());
            h.Run("click Check_Out_Order");
            // A sent order shows its message and the tick, and empties the cart.
            Harness.Until(() => Text("txt_Cover") == "Your order has been sent.", what: "order sent");
            Assert.True(Harness.Find("Tick_Img").activeSelf);
            Assert.Empty(Rows());
            JsonNode order = Server(h, "db/orders.json")[0];
            Assert.Equal((1, 1, "Theres no not with this order"), ((int)order["user_id"], (int)order["store_id"], order["note"].ToString()));
            // Items are stored with their prices as numbers, so 5.00 becomes 5.0.
            Assert.Equal("[{\"ItemName\":\"Coffee -Ex C\",\"quantity\":2,\"price\":3.35},{\"ItemName\":\"Summer Poster\",\"quantity\":1,\"price\":5.0}]", order["order_items"].ToJsonString());
            // Checking out also clears the saved basket to an empty object.
            Assert.Equal("{}", Basket(h));
            // The cart button toggles, so a second click hides the panel.
            h.Run("click Btn_ShowShoppingCart");
            Assert.False(Harness.Find("Cart_Panel").activeSelf);
        }

        [Fact]
        public void SettingsApplyAndPersistAndLogoutSavesTheBasketAndReturnsToLogin()
        {
            using var h = new Harness();
            // Seeds the customer's saved basket with an entry for store 2; it is JSON inside a
            // JSON string, so its quotes are escaped twice.
            File.WriteAllText(Path.Combine(h.ServerData, "db/users.json"), File.ReadAllText(Path.Combine(h.ServerData, "db/users.json"))
            .Replace("\"basket\":\"{}\"", "\"basket\": \"{\\\"2\\\":[{\\\"itemCode\\\":\\\"A102\\\",\\\"ItemQty\\\":3}]}\""));
            Enter(h: h);
            Assert.True(Harness.Find("Tutorial_Img").activeSelf);
            // The tutorial is dismissed here and must not come back at the next start.
            h.Run("pick Img_Toggle 1", "click Check_Tutorial_Img_State");
            h.Run(AddCoffee);
            h.Run("key Escape", "wait 0.1");
            Assert.True(Harness.Find("Settings_Panel").activeSelf);
            // Warm light, local lighting, the performant toggle (quality level 0) and a render
            // scale of 1.5.
            h.Run("pick Light_Toggle 1", "click Change_Settings", "pick Light_W_Temp 1", "pick Light_Local 1", "click Change_Settings", "pick togglePerformant 1", "pick renderScaleSlider 1.5");
            Assert.Equal(new Color32(255, 255, 200, 255), (Color32)Harness.Find("Light_1").GetComponent<Light>().color);
            Assert.True(Harness.Find("_Lighting_Local").activeSelf);
            Assert.False(Harness.Find("_Lighting_With_RP").activeSelf);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(1.5f, ((URP)QualitySettings.renderPipeline).renderScale);
            h.Run("click Btn_Close");
            Assert.False(Harness.Find("Settings_Panel").activeSelf);
            string layout = Path.Combine(h.ServerData, "res/stores/Store-1.json");
            // The layout file's write time, to show the logout uploads the store again.
            System.DateTime before = File.GetLastWriteTimeUtc(layout);
            h.Run("click Btn_Settings", "click Btn_Logout");
            Harness.Until(() => SceneManager.GetActiveScene().name == "LoginMenu", what: "LoginMenu");
            // The logout keeps store 2's entry and adds store 1's, with the one coffee in the
            // cart.
            Assert.Equal("{\"2\":[{\"itemCode\":\"A102\",\"ItemQty\":3}],\"1\":[{\"itemCode\":\"A100\",\"ItemQty\":1}]}", Basket(h));
            Assert.True(File.GetLastWriteTimeUtc(layout) > before, "store uploaded");
            // The next start of the Player: a new process, whose render pipeline assets hold their built values.
            foreach (int level in new[] { 0, 1, 2 }) { QualitySettings.SetQualityLevel(level); ((URP)QualitySettings.renderPipeline).renderScale = 1; }
            Engine.Reset();
            SceneManager.LoadSceneNow("LoginMenu");
            Enter(h: h);
            Assert.False(Harness.Find("Tutorial_Img").activeSelf);
            // The saved basket refills the cart at the next entry.
            Assert.Equal(new[] { "$3.35 1 Coffee -Ex C A100" }, Rows());
            Assert.True(User_Settings.ins.Light_Toggle.isOn && User_Settings.ins.Light_W_Temp.isOn && User_Settings.ins.Light_Local.isOn && User_Settings.ins.togglePerformant.isOn);
            h.Run("click Btn_Settings");
            Assert.Equal((0, 1.5f, 1.5f), (QualitySettings.GetQualityLevel(), ((URP)QualitySettings.renderPipeline).renderScale, User_Settings.ins.renderScaleSlider.value));
        }

        /// <summary>
        /// The names of the admin panel's elements, in order.
        /// </summary>
        static string[] Elements() => AdminItemUI.ins.Container.transform.Cast<Transform>().Select(t => t.name).ToArray();
        /// <summary>
        /// The item ids of one shelf in a layout, as JSON text for exact comparison.
        /// </summary>
        static string Ids(string layout, int board, int shelf) => JsonNode.Parse(layout)["boards"][board]["shelves"][shelf]["itemsids"].ToJsonString();

        [Fact]
        public void TheAdminEditsAShelfAndTheStoreIsSavedAndUploaded()
        {
            using Harness h = Enter("admin2", "admin123");
            // Admin mode enables the admin controls and the shelf colliders, and the right hand
            // follows the controller at a weight of 0.1.
            Assert.True(Switch_Mode.isAdmin && Admin_Control.ins.enabled && AdminItemUI.ins.enabled);
            Assert.True(Shelf(0, 1).GetComponent<BoxCollider>().enabled);
            Assert.Equal((0.1f, "Right Controller"), (Rig.GetComponent<CharController>().Right_Hand_Weight, SystemDetection.Instance.Avatar.GetComponent<IKTargetFollowVRRig>().rightHand.vrTarget.name));
            // Store 2's first board stands to the left (x -1.5, facing +x): turn the rig to it from 2 m; its middle shelf holds B201, A100.
            GameObject selection = Shelf(0, 1).transform.Find("Selection").gameObject;
            // Places and turns the rig to face the first board; the middle button over the shelf
            // shows its selection, and away from it hides the selection again.
            h.Run("move PC_Controller 1 1 0 0 -90 0", "mouse 2 960 189", "wait 0.1");
            Assert.True(selection.activeSelf);
            h.Run("mouse 2 960 1070", "wait 0.1");
            Assert.False(selection.activeSelf);
            // A left click opens the admin panel for that shelf; names are 1-based and movement
            // stops while the panel is open.
            h.Run("mouse 0 960 189", "wait 0.1");
            Assert.True(Harness.Find("Admin_Panel").activeSelf);
            Assert.Equal(new[] { "B201", "A100" }, Elements());
            Assert.Equal(new[] { "Board 1", "Shelf 2", "2" }, new[] { Text("txt_Board_Name"), Text("txt_Shelf_Name"), Text("txt_Shelf_Section_Num") });
            Assert.False(Player_references.ins.charMovement.enabled);
            // Two new dropdowns, the first set to Corn Flakes (A101): both become elements.
            h.Run("click Show_Add_New_Items_Panel", "click Add_items_DropDown_Btn", "click Add_items_DropDown_Btn", "pick A102 3", "click Update_admin_panel_items");
            // Both added dropdowns become elements at the end of the list.
            Assert.Equal(new[] { "B201", "A100", "A101", "A102" }, Elements());
            // Change A100 to the poster found by search, delete B201, drag A102 to the front.
            h.Run("click A100", "wait 0.1");
            // Clicking an element opens the change panel on that element's item.
            Assert.Equal("Coffee -Ex C", Harness.Find("Label").GetComponent<Text>().text);
            h.Run("type Search post");
            Assert.Equal(new[] { "Summer Poster" }, AdminItemUI.ins.Ch_Item_Dropdown.options.Select(o => o.text));
            h.Run("type Search o");
            Assert.Equal(0, AdminItemUI.ins.Ch_Item_Dropdown.value); // the first of several matches
            // Picks from the full list again, applies the change, deletes the element, then drags
            // A102 left to the front.
            h.Run("type Search", "pick Ch_Item_Dropdown 4", "click Preview_Item", "click Apply_Item_Changes", "click Btn_Delete", "wait 0.1", "drag A102 -10 0");
            Assert.Equal(5, AdminItemUI.ins.Ch_Item_Dropdown.options.Count);
            Assert.Equal(new[] { "A102", "B200", "A101" }, Elements());
            h.Run("click Update_Data_Locally");
            // The ids follow the new element order A102, B200, A101; A102 has id 1, as the startup
            // test shows.
            Harness.Until(() => !Shelf(0, 1).enabled && File.ReadAllText(Path.Combine(h.ServerData, "res/stores/Store-2.json")).Contains("[\"1\",\"5\",\"4\"]"), what: "shelf saved");
            Assert.Equal("[\"1\",\"5\",\"4\"]", Ids(File.ReadAllText(StoreDirectory.LocalAssetsPath + "Store-2.json"), 0, 1));
            Assert.Equal("[\"1\",\"5\",\"4\"]", Ids(File.ReadAllText(Path.Combine(h.ServerData, "res/stores/Store-2.json")), 0, 1));
            // The rebuilt shelf shows its groups in the same order.
            Assert.Equal(new[] { "A102-Group", "B200-Group", "A101-Group" }, Groups(Shelf(0, 1)));
            // A right click closes the panel and gives movement back.
            h.Run("mouse 1 960 189", "wait 0.1");
            Assert.False(Harness.Find("Admin_Panel").activeSelf);
            Assert.True(Player_references.ins.charMovement.enabled);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void ShelvesKeepTheirOwnSizeFillWholeItemsAndSkipAnItemTheServerLacks()
        {
            // On a device whose locale writes 1,2 for 1.2 the layout's sizes still read as written.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // A culture with a decimal comma is set before anything loads, and restored at the
            // end.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            using var h = new Harness();
            string layout = Path.Combine(h.ServerData, "res/stores/Store-1.json");
            // Doubles every width written as 1.2 in store 1's layout on the server; the first
            // shelf still reports its own 1.2.
            File.WriteAllText(layout, File.ReadAllText(layout).Replace("\"w\":\"1.2\"", "\"w\":\"2.4\""));
            // With A100's Windows bundle gone, A100 is skipped: the first shelf holds A101 alone,
            // at the origin, and no bundle is saved locally.
            File.Delete(Path.Combine(h.ServerData, "res/assetbundles/win/A100.bundle"));
            Enter(h: h);
            ChargeShelf first = Shelf(0, 0);
            Assert.Equal("1.2", first.theShelf.w);
            Assert.Equal(new[] { "A101-Group" }, Groups(first));
            Assert.Equal(Vector3.zero, first.transform.Find("A101-Group").localPosition);
            ShelfSection cereal = first.shelfSections[1];
            // A section 0.6 wide holds the cereal 3 across, 1 high and 1 deep.
            Assert.Equal((0.6f, 3, 1, 1), (cereal.w, cereal.widthNum, cereal.heightNum, cereal.depthNum));
            Assert.Empty(Groups(Shelf(0, 2)));
            ShelfSection poster = Shelf(0, 1).shelfSections[0];
            Assert.Equal((4, 1, 25), (poster.widthNum, poster.heightNum, poster.depthNum));
            // The poster section fits 4 across, 1 high and 25 deep, inside a 1.2 by 0.4 by 0.5
            // box.
            Assert.Equal(new Vector3(1.2f, 0.4f, 0.5f), poster.ItemsGroupBoxCollider.size);
            Assert.False(File.Exists(StoreDirectory.LocalAssetBundlesPath + "A100.bundle"));
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void AssetsComeFromTheDiskOnceSavedAndBundlesKeepTheirLowMaterials()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            // Adds the downloader directly to the LoginMenu, without entering a store.
            h.Run("pick dropdown_Stores 1", "add AssetsDownloader");
            AssetsDownloader assets = AssetsDownloader.ins;
            bool? Load(string code)
            {
                // Null until the download's callback reports, so the wait ends on either outcome.
                bool? ok = null;
                assets.StartCoroutine(assets.DownloadAsset(code, r => ok = r));
                Harness.Until(() => ok != null, what: code);
                return ok;
            }
            // The single & runs both loads even if the first fails.
            Assert.True(Load("A100") & Load("B200"));
            Assert.True(File.Exists(StoreDirectory.LocalAssetBundlesImgPath + "B200.png"));
            Harness.Until(() => File.Exists(StoreDirectory.LocalAssetItemsThumpPath + "A100.png"), what: "thumb");
            foreach (string f in new[] { "assetbundles/win/A100.bundle", "images/B200.png" }) File.Delete(Path.Combine(h.ServerData, "res", f));
            // With the server files deleted, both loads still succeed from the files saved
            // locally.
            Assert.True(Load("A100") & Load("B200"));
            Renderer jar = assets.loadedAssets["A100"].GetComponentInChildren<Renderer>();
            // Only the low material stays on the renderer, using the Simple Lit shader; the high
            // one is kept under the key A100_0_0.
            Assert.Equal(new[] { "Coffee_low" }, jar.sharedMaterials.Select(m => m.name));
            Assert.Equal("Universal Render Pipeline/Simple Lit", jar.sharedMaterials[0].shader.name);
            Assert.Equal("Coffee_high", assets.assetsHighMats["A100_0_0"].name);
            StoreData.itemsCodeDictionary["A101"].info.type = "5";
            // With A101's type changed to 5 the load fails and no bundle is saved.
            Assert.False(Load("A101"));
            Assert.False(File.Exists(StoreDirectory.LocalAssetBundlesPath + "A101.bundle"));
        }

        [Theory]
        [InlineData("WindowsPlayer", false, SystemDetection.PlatformType.PC_Device)]
        [InlineData("OSXEditor", true, SystemDetection.PlatformType.XR_Device)]
        [InlineData("Android", false, SystemDetection.PlatformType.Android_Device)]
        [InlineData("Android", true, SystemDetection.PlatformType.XR_Device)]
        [InlineData("WebGLPlayer", false, SystemDetection.PlatformType.PC_Device)]
        public void SystemDetectionPicksTheRigForThePlatform(string platform, bool xr, SystemDetection.PlatformType expected)
        {
            // No scene and no server; WEB_SERVER points at port 9 of the loopback address.
            using var h = new Harness(null, false);
            // The platform comes from an environment variable; both it and XR are reset in
            // finally, even if the assertion fails.
            System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
            UnityEngine.XR.XRSettings.enabled = xr;
            try
            {
                h.Run("add SystemDetection");
                Assert.Equal(expected, SystemDetection.Instance.platformType);
            }
            finally { System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); UnityEngine.XR.XRSettings.enabled = false; }
        }

        [Fact]
        public void WalkingBackwardPlaysTheWalkClipInReverse()
        {
            using Harness h = Enter();
            Animator animator = SystemDetection.Instance.Avatar.GetComponent<Animator>();
            // Starts layer 1's walk clip near its start; walking backward sets the animator speed
            // to 0 and moves the clip's time back past 0 to between 0.8 and 0.99.
            animator.Play("Walk", 1, 0.01f);
            float z = Rig.position.z;
            h.Run("axis Vertical -1", "wait 0.1");
            Assert.True(Rig.position.z < z - 0.1f);
            Assert.Equal(0, animator.speed);
            Assert.InRange(animator.GetCurrentAnimatorStateInfo(1).normalizedTime, 0.8f, 0.99f);
            h.Run("axis Vertical 0", "wait 0.1");
            // Releasing the axis gives the animator its normal speed again.
            Assert.Equal(1, animator.speed);
        }

        [Fact]
        public void TheSavedBasketChangesOnlyThisStoresEntry()
        {
            using Harness h = Enter();
            RowData me = GetUsersData.ins.tableData.rows[0];
            // Changes only the in-memory basket of the first user row, not the server file.
            me.basket = "{\"1\":[{\"itemCode\":\"A101\",\"ItemQty\":5}],\"2\":[{\"itemCode\":\"A102\",\"ItemQty\":3}]}";
            h.Run(AddCoffee);
            Assert.Equal("A100", Basket_Updates.ins.GetBasketItems()["1"].Single().itemCode);
            bool done = false;
            // Clears done, then runs the basket save in a wrapper coroutine that sets done when it
            // ends.
            void Save() { done = false; Basket_Updates.ins.StartCoroutine(Save_()); }
            System.Collections.IEnumerator Save_() { yield return Basket_Updates.ins.UpdateOrAddItemToBasket(1); done = true; }
            Save();
            Harness.Until(() => done);
            // Store 1's entry is replaced with what the cart holds; store 2's entry stays.
            Assert.Equal("{\"1\":[{\"itemCode\":\"A100\",\"ItemQty\":1}],\"2\":[{\"itemCode\":\"A102\",\"ItemQty\":3}]}", Basket(h));
            // A new store's entry is saved to the server with the cart's item.
            Basket_Updates.ins.AddStoreIdToBasket(3); // a new store's entry is saved on the server
            Harness.Until(() => Basket(h).Contains("\"3\":[{\"itemCode\":\"A100\",\"ItemQty\":1}]"), what: "new store entry");
            GetUsersData.ins.GetBasketItemsById(99, 1); // no such user: nothing to read, no exception
            // Removing the only cart row empties store 1's cart, so the next save drops key 1
            // altogether.
            Object.DestroyImmediate(Basket_Items.ins._Container.transform.GetChild(0).gameObject);
            Save();
            Harness.Until(() => done);
            Assert.Equal("{\"2\":[{\"itemCode\":\"A102\",\"ItemQty\":3}]}", Basket(h));
        }

        [Fact]
        public void AnOrderThatCannotBeSentKeepsTheCart()
        {
            using Harness h = Enter();
            h.Run(AddCoffee);
            // The order cannot reach the stopped server: an error shows, settings are locked until
            // the cover closes, and the cart keeps its row.
            h.Server.StopAsync().Wait();
            h.Run("click Btn_ShowShoppingCart", "click Check_Out_Order");
            Harness.Until(() => Basket_Items.ins.Error_Img.activeSelf, what: "error");
            Assert.Equal("Error sending order, please try later.", Text("txt_Cover"));
            Assert.False(User_Settings.ins.Btn_Settings.interactable);
            h.Run("wait 1.3");
            Assert.False(Harness.Find("Cart_Panel_Cover").activeSelf);
            Assert.True(User_Settings.ins.Btn_Settings.interactable);
            Assert.Equal(new[] { "$3.35 1 Coffee -Ex C A100" }, Rows());
        }

        [Fact]
        public void SettingsStayShutWhileTheCartIsOpenAndTheRenderScaleIsClamped()
        {
            using Harness h = Enter();
            // While the cart is open, neither Escape nor the settings button opens the settings.
            h.Run("click Btn_ShowShoppingCart", "key Escape", "wait 0.1", "click Btn_Settings");
            Assert.False(Harness.Find("Settings_Panel").activeSelf || User_Settings.Is_Show_Settings);
            h.Run("click Btn_ShowShoppingCart", "click Btn_Settings", "pick renderScaleSlider 3");
            Assert.True(Harness.Find("Settings_Panel").activeSelf);
            // The slider's label shows 3.0 while the render scale is held at 2.
            Assert.Equal((2f, "3.0"), (((URP)QualitySettings.renderPipeline).renderScale, Text("txt_Render_Scale")));
            h.Run("pick renderScaleSlider 0.2");
            // A value below the range is raised to 0.5.
            Assert.Equal(0.5f, ((URP)QualitySettings.renderPipeline).renderScale);
        }

        [Fact]
        public void AdminEditsGoToTheClickedShelfOfTheClickedBoard()
        {
            using Harness h = Enter("admin2", "admin123");
            // Board 2 stands to the right; its middle shelf has the running id 14 and holds A102, B201.
            h.Run("move PC_Controller -1 1 0 0 90 0", "mouse 0 960 189", "wait 0.1", "click A102", "click Remove_item");
            Assert.Equal(new[] { "A102", "B201" }, Elements());
            // The board id is 2 and the shelf id is the running one, 14.
            Assert.Equal((2, 14), (Admin_Control.ins.board_id, Admin_Control.ins.shelf_id));
            h.Run("pick Ch_Item_Dropdown 4", "click Show_Add_New_Items_Panel");
            h.Run(Enumerable.Repeat("click Add_items_DropDown_Btn", 16).ToArray());
            // Sixteen presses add sixteen rows, each named A102.
            Assert.Equal(Enumerable.Repeat("A102", 16), AdminItemUI.ins.uiItemAddContainer.transform.Cast<Transform>().Select(t => t.name));
            AdminItemUI.ins.Show_Change_Admin_Items_Panel("A102");
            // Opening the change panel for A102 selects index 4 of the dropdown.
            Assert.Equal(4, AdminItemUI.ins.Ch_Item_Dropdown.value);
            h.Run("click Btn_Delete", "wait 0.1", "click Update_Data_Locally", "wait 1");
            // After the delete and save the shelf holds id 2 alone, in memory, in its groups and
            // on the server.
            Assert.Equal(new[] { "2" }, StoreData.ins.theStore.boards[1].shelves[1].itemsids);
            Assert.Equal(new[] { "B201-Group" }, Groups(Shelf(1, 1)));
            Assert.Equal("[\"2\"]", Ids(File.ReadAllText(Path.Combine(h.ServerData, "res/stores/Store-2.json")), 1, 1));
        }
    }
}
