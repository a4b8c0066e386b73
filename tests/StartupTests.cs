/*
 * Checks what the LoginMenu loads from the seeded server at start, that Refresh reloads data
 * changed on the server, that the never-show toggle keeps the tutorial hidden, and that a store's
 * local files are read into StoreData's static dictionaries. Each test starts its own Harness and
 * waits for the store data before acting.
 */
using System.IO;
using System.Linq;
using StoreManeger;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void LoginMenuLoadsTheSeededDataFromTheServer()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            // The two seeded stores, in the order the server lists them.
            Assert.Equal(new[] { "Main Street Market", "Corner Shop" }, StoreData.ins.tableData.rows.Select(r => r.name));
            Harness.Until(() => GetUsersData.ins.tableData.rows?.Count > 0, what: "users");
            Assert.Contains(GetUsersData.ins.tableData.rows, u => u.name == "customer");
            Harness.Until(() => AvatarDownloader.ins.char_BtnList.Count == 2, what: "avatar buttons");
            // One more frame so the loading panel is hidden before it is checked.
            Harness.Frame();
            Assert.False(Harness.Find("StoreData_Load_UI").activeSelf);
            Assert.EndsWith("ready .. Done", StoreData.ins.Status);
            // The loading label mirrors StoreData's status text.
            Assert.Equal(StoreData.ins.Status, Harness.Find("txt_Loading_Status").GetComponent<Text>().text);
            Assert.True(Harness.Find("Login_Instructions").activeSelf);
        }

        [Fact]
        public void RefreshLoadsWhatTheServerNowHolds()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            string stores = Path.Combine(h.ServerData, "db/stores.json");
            // Renames a store in the server's file, so data read after the refresh can be told
            // apart from the first load.
            File.WriteAllText(stores, File.ReadAllText(stores).Replace("Corner Shop", "Corner Market"));
            h.Run("click Refresh");
            // The loading panel is shown again as soon as Refresh is clicked, and hides when the
            // reload ends.
            Assert.True(Harness.Find("StoreData_Load_UI").activeSelf);
            Harness.Until(() => !Harness.Find("StoreData_Load_UI").activeSelf, what: "refresh");
            Assert.Equal("Corner Market", StoreData.ins.tableData.rows[1].name);
        }

        [Fact]
        public void NeverShowHidesTheTutorialWhenAskedAgain()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            h.Run("click tgl_NeverShow");
            // Calling the tutorial check directly repeats what a later start would decide.
            StoreManeger.Login.ins.Get_Tutorial_Info();
            Assert.False(Harness.Find("Login_Instructions").activeSelf);
        }

        [Fact]
        public void StoreDataReadsAStoresLocalFilesIntoItsDictionaries()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            Assert.True(File.Exists(StoreDirectory.LocalAssetsPath + "Store-2.json"));
            // Reads store 2's local files into static dictionaries: boards by id, items by id,
            // code and name, with ids kept as strings.
            StoreData.ins.ReadFromLocal(2);
            Assert.Equal(2, StoreData.BoardIdDictionary.Count);
            Assert.Equal("A102", StoreData.itemsIdDictionary["1"].code);
            Assert.Equal("3.60", StoreData.itemsCodeDictionary["A100"].price);
            Assert.Equal("B201", StoreData.itemsNameDictionary["Gift Card"].code);
        }
    }
}
