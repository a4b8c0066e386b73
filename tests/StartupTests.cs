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
            Assert.Equal(new[] { "Main Street Market", "Corner Shop" }, StoreData.ins.tableData.rows.Select(r => r.name));
            Harness.Until(() => GetUsersData.ins.tableData.rows?.Count > 0, what: "users");
            Assert.Contains(GetUsersData.ins.tableData.rows, u => u.name == "customer");
            Harness.Until(() => AvatarDownloader.ins.char_BtnList.Count == 2, what: "avatar buttons");
            Harness.Frame();
            Assert.False(Harness.Find("StoreData_Load_UI").activeSelf);
            Assert.Equal("Getting stores ready .. Done", Harness.Find("txt_Loading_Status").GetComponent<Text>().text);
        }

        [Fact]
        public void StoreDataReadsAStoresLocalFilesIntoItsDictionaries()
        {
            using var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded, what: "store data");
            Assert.True(File.Exists(StoreDirectory.LocalAssetsPath + "Store-2.json"));
            StoreData.ins.ReadFromLocal(2);
            Assert.Equal(2, StoreData.BoardIdDictionary.Count);
            Assert.Equal("A102", StoreData.itemsIdDictionary["1"].code);
            Assert.Equal("3.60", StoreData.itemsCodeDictionary["A100"].price);
            Assert.Equal("B201", StoreData.itemsNameDictionary["Gift Card"].code);
        }
    }
}
