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

namespace Tests
{
    public class SupermarketTests
    {
        /// <summary>Logs in from the start and enters the store; waits until every board has filled its shelves.</summary>
        static Harness Enter(string user = "customer", string pass = "shop123", int store = 1, Harness h = null)
        {
            h ??= new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0 
                && AvatarDownloader.ins.is_Avatar_Downloaded && File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar), 30, "start-up data");
            h.Run($"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login", "wait 0.5");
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
            ChargeStore s = Object.FindObjectOfType<ChargeStore>();
            return s.boards.Length > 0 && s.boards.All(b => b != null && b.theBoard != null && !b.enabled
                && Enumerable.Range(0, b.theBoard.shelves.Length).All(i => b.shelves[i].theShelf == b.theBoard.shelves[i] && !b.shelves[i].enabled));
        }

        static ChargeShelf Shelf(int board, int shelf) => Object.FindObjectOfType<ChargeStore>().boards[board].shelves[shelf];
        static string[] Groups(ChargeShelf s) => s.transform.Cast<Transform>().Select(t => t.name).Where(n => n.EndsWith("-Group")).ToArray();
        static Transform Rig => SystemDetection.Instance.InputDevice.transform;

        [Fact]
        public void J5_EnteringAStoreBuildsItsBoardsAndShelvesFromTheLayout()
        {
            using Harness h = Enter();
            Assert.Equal("Store_1", Login.ins.Selected_Store);
            Assert.Equal(1, StoreData.ins.selected_store_id);
            Assert.Equal("Store_1(Clone)", Harness.Find("StoreGroup").transform.GetChild(0).name);
            Transform boards = Harness.Find("boardsGroup").transform;
            Assert.Equal(2, boards.childCount);
            Assert.Equal(new Vector3(0, 0, 2), boards.GetChild(0).position);
            Assert.Equal(180, boards.GetChild(0).localEulerAngles.y, 3);
            Assert.Equal(new Vector3(0, 0, -2), boards.GetChild(1).position);
            Assert.Equal(new[] { "A100-Group", "A101-Group" }, Groups(Shelf(0, 0)));
            Assert.Equal(new[] { "B200-Group" }, Groups(Shelf(0, 1)));
            Assert.Equal(new[] { "A101-Group", "A100-Group" }, Groups(Shelf(1, 0)));
            Assert.Empty(Groups(Shelf(1, 2)));
            foreach (string file in new[] { "Bundles/A100.bundle", "Bundles/A101.bundle", "Images/B200.png", "Thumbs/A100.png", "Thumbs/B200.png" })
                Assert.True(File.Exists(StoreDirectory.LocalAssetsPath + file), file);
        }

        [Fact]
        public void J6_TheDesktopRigWalksLooksAndOpensTheDoors()
        {
            using Harness h = Enter();
            Assert.Equal(SystemDetection.PlatformType.PC_Device, SystemDetection.Instance.platformType);
            Assert.Equal("PC_Controller", Rig.name);
            Assert.False(Harness.Find("CharacterSystem").transform.GetChild(0).gameObject.activeSelf);
            GameObject avatar = SystemDetection.Instance.Avatar;
            Assert.NotNull(avatar.transform.Find("mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Neck/mixamorig:Head"));
            Assert.Equal(1, avatar.GetComponent<RigBuilder>().layers.Count);
            Assert.Equal("mixamorig:Head", avatar.GetComponentInChildren<MultiParentConstraint>().data.constrainedObject.name);
            IKTargetFollowVRRig follow = avatar.GetComponent<IKTargetFollowVRRig>();
            Assert.Equal(Harness.Find("Right_Basket_Handle").transform, follow.rightHand.vrTarget);
            Assert.True(Harness.Find("Btn_ShowShoppingCart").activeSelf);
            Assert.False(Harness.Find("Mirror").activeSelf);

            Vector3 start = Rig.position;
            h.Run("axis Vertical 1", "wait 1");
            Assert.True(avatar.GetComponent<Animator>().GetBool("isWalking"));
            h.Run("axis Vertical 0", "wait 0.1");
            Vector3 moved = Rig.position - start;
            Assert.InRange(moved.z, 1.8f, 2.2f);
            Assert.Equal(0, moved.x, 2);
            Assert.Equal(1, Rig.position.y, 3);
            Assert.False(avatar.GetComponent<Animator>().GetBool("isWalking"));
            Vector3 head = follow.head.vrTarget.position;
            Assert.Equal(head.x, follow.head.ikTarget.position.x, 2);

            Transform cam = Camera.main.transform;
            h.Run("axis Mouse Y -30", "wait 0.2");
            Assert.Equal(0, cam.localEulerAngles.x, 1);
            h.Run("mouse 1 960 540", "wait 0.2", "axis Mouse Y 0");
            Assert.Equal(45, cam.localEulerAngles.x, 1);

            Transform door = Harness.Find("Left_Door").transform;
            h.Run("axis Horizontal 1", "wait 1", "axis Horizontal 0", "wait 1");
            Assert.InRange(door.localEulerAngles.y, 0, 10);
        }

        static string Text(string name) => Harness.Find(name).GetComponent<Text>().text;
        static string[] Rows() => Harness.Find("_Container").transform.Cast<Transform>()
            .Select(r => string.Join(" ", new[] { 0, 1, 3, 8 }.Select(i => r.GetChild(i).GetComponent<Text>().text))).ToArray();
        static JsonNode Server(Harness h, string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(h.ServerData, file)));
        static string Basket(Harness h) => Server(h, "db/users.json")["rows"][0]["basket"].ToString();
        // The screen points of store 1's middle and top shelves on board 1 (ahead of the spawn point): A100 and B200.
        static readonly string[] AddCoffee = { "mouse 0 960 500", "wait 0.1", "click Btn_Add_To_Cart", "wait 0.1" };
        static readonly string[] AddPoster = { "mouse 0 960 170", "wait 0.1", "click Btn_Add_To_Cart", "wait 0.1" };

        [Fact]
        public void J7_ShoppingFillsTheCartAndCheckingOutSendsTheOrder()
        {
            using Harness h = Enter();
            h.Run("mouse 0 960 500", "wait 0.1");
            Assert.True(Harness.Find("Item_Info_Panel").activeSelf);
            Assert.Equal(new[] { "Coffee -Ex C", "$3.35", "Ground coffee jar" }, new[] { Text("txt_Item_Name"), Text("txt_Item_Price"), Text("txt_Item_Desc") });
            h.Run("click Btn_Add_To_Cart", "wait 0.1");
            h.Run(AddCoffee); h.Run(AddPoster);
            Assert.False(Harness.Find("Cart_Panel").activeSelf);
            h.Run("click Btn_ShowShoppingCart");
            Assert.True(Harness.Find("Cart_Panel").activeSelf);
            Assert.Equal(new[] { "$3.35 2 Coffee -Ex C A100", "$5.00 1 Summer Poster B200" }, Rows());
            h.Run("click Check_Out_Order", "wait 0.5");
            Assert.Equal("Your order has been sent.", Text("txt_Cover"));
            Assert.True(Harness.Find("Tick_Img").activeSelf);
            Assert.Empty(Rows());
            JsonNode order = Server(h, "db/orders.json")[0];
            Assert.Equal((1, 1, "Theres no not with this order"), ((int)order["user_id"], (int)order["store_id"], order["note"].ToString()));
            Assert.Equal("[{\"ItemName\":\"Coffee -Ex C\",\"quantity\":2,\"price\":3.35},{\"ItemName\":\"Summer Poster\",\"quantity\":1,\"price\":5.0}]", order["order_items"].ToJsonString());
            Assert.Equal("{}", Basket(h));
            h.Run("click Btn_ShowShoppingCart");
            Assert.False(Harness.Find("Cart_Panel").activeSelf);
        }

        [Fact]
        public void J8_SettingsApplyAndPersistAndLogoutSavesTheBasketAndReturnsToLogin()
        {
            using var h = new Harness();
            File.WriteAllText(Path.Combine(h.ServerData, "db/users.json"), File.ReadAllText(Path.Combine(h.ServerData, "db/users.json"))
            .Replace("\"basket\":\"{}\"", "\"basket\": \"{\\\"2\\\":[{\\\"itemCode\\\":\\\"A102\\\",\\\"ItemQty\\\":3}]}\""));
            Enter(h: h);
            Assert.True(Harness.Find("Tutorial_Img").activeSelf);
            h.Run("pick Img_Toggle 1", "click Check_Tutorial_Img_State");
            h.Run(AddCoffee);
            h.Run("key Escape", "wait 0.1");
            Assert.True(Harness.Find("Settings_Panel").activeSelf);
            h.Run("pick Light_Toggle 1", "click Change_Settings", "pick Light_W_Temp 1", "pick Light_Local 1", "click Change_Settings", "pick togglePerformant 1", "pick renderScaleSlider 1.5");
            Assert.Equal(new Color32(255, 255, 200, 255), (Color32)Harness.Find("Light_1").GetComponent<Light>().color);
            Assert.True(Harness.Find("_Lighting_Local").activeSelf);
            Assert.False(Harness.Find("_Lighting_With_RP").activeSelf);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(1.5f, ((UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset)QualitySettings.renderPipeline).renderScale);
            h.Run("click Btn_Close");
            Assert.False(Harness.Find("Settings_Panel").activeSelf);
            h.Run("click Btn_Settings", "click Btn_Logout", "wait 2.5");
            Assert.Equal("LoginMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("{\"2\":[{\"itemCode\":\"A102\",\"ItemQty\":3}],\"1\":[{\"itemCode\":\"A100\",\"ItemQty\":1}]}", Basket(h));
            Assert.StartsWith("{\"boards\":[{", File.ReadAllText(Path.Combine(h.ServerData, "res/stores/Store-1.json")));
            // The next start of the Player: a new process, whose render pipeline assets hold their built values.
            foreach (int level in new[] { 0, 1, 2 }) { QualitySettings.SetQualityLevel(level); ((UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset)QualitySettings.renderPipeline).renderScale = 1; }
            Engine.Reset();
            SceneManager.LoadSceneNow("LoginMenu");
            Enter(h: h);
            Assert.False(Harness.Find("Tutorial_Img").activeSelf);
            Assert.Equal(new[] { "$3.35 1 Coffee -Ex C A100" }, Rows());
            Assert.True(User_Settings.ins.Light_Toggle.isOn && User_Settings.ins.Light_W_Temp.isOn && User_Settings.ins.Light_Local.isOn && User_Settings.ins.togglePerformant.isOn);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(1.5f, ((UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset)QualitySettings.renderPipeline).renderScale);
        }
    }
}
