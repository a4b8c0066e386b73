using System.IO;
using System.Linq;
using NexusCharacterSystem;
using StoreManeger;
using UnityEngine;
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
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows.Count > 0 && AvatarDownloader.ins.bundle != null, 30, "start-up data");
            h.Run($"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login", "wait 0.5");
            if (SceneManager.GetActiveScene().name == "ItemsEditor")
                h.Run("wait 1", "click BtnGotoStore");
            else
                h.Run($"pick dropdown_Stores {store}", "click Select_Store");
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
    }
}
