/*
 * Drives the items editor end to end through the Player's typed commands against an in-process
 * server, then reads both the server's data folder and the local asset folder to check what each
 * edit wrote. Every test starts with Editor, which logs in from the LoginMenu, waits for the
 * ItemsEditor scene and, except for the super account, for the five-item catalogue. Small helpers
 * read input fields, dropdowns and JSON files, so each assertion compares what the UI shows with
 * what reached disk. Complete runs one of the editor's coroutines to its end by stepping frames.
 * The tests cover adding, updating and deleting catalogue and store items, the required-field
 * checks, a super admin's store choice and uploads after the server has stopped.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ItemsEditorTests
    {
        /// <summary>
        /// Read through the static ins instance, so it is only meaningful while the ItemsEditor
        /// scene is loaded.
        /// </summary>
        static string Status => ItemsEditor.ins.txt_Status.text;
        static string Field(string name) => Harness.Find(name).GetComponent<TMP_InputField>().text;
        static TMP_Dropdown Dropdown(string name) => Harness.Find(name).GetComponent<TMP_Dropdown>();
        static string Server(Harness h, string path) => File.ReadAllText(Path.Combine(h.ServerData, path));
        /// <summary>
        /// Returns the first array element whose code matches, or null when no element does; a root
        /// that is not an array throws from AsArray.
        /// </summary>
        static JsonNode Item(string json, string code) => JsonNode.Parse(json).AsArray().FirstOrDefault(i => (string)i["code"] == code);
        /// <summary>
        /// The file name is appended to LocalAssetsPath by plain string concatenation, not
        /// Path.Combine, so it lands directly after whatever that path ends with.
        /// </summary>
        static string Local(string file) => File.ReadAllText(StoreDirectory.LocalAssetsPath + file);
        /// <summary>
        /// The seven fields an add needs; the second test leaves each one out in turn and expects
        /// the add to be refused every time.
        /// </summary>
        static readonly string[] required = { "inputCode", "inputName", "inputBrand", "inputWeight", "inputWidth", "inputHeight", "inputDepth" };

        /// <summary>Logs in from the LoginMenu and waits for the editor; an admin's catalogue is loaded at once.</summary>
        static Harness Editor(string user, string pass)
        {
            // The default Harness starts the server, sets the data folders and loads the LoginMenu
            // scene.
            var h = new Harness();
            // Login is typed only once store data, user rows and the avatar bundle are present.
            // While rows is null, rows?.Count > 0 compares a null int with 0 and yields false, so
            // the wait goes on rather than throwing.
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0 && AvatarDownloader.ins.bundle != null, what: "start-up data");
            h.Run($"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login");
            // Both the scene name and the editor's static instance are required, because the
            // helpers below read ItemsEditor.ins.
            Harness.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor" && ItemsEditor.ins != null, what: "ItemsEditor");
            Harness.Frame();
            // The super account reaches a store chooser first, so only other users wait for the
            // five catalogue options to arrive.
            if (user != "super") Harness.Until(() => Dropdown("dropdownItems").options.Count == 5, what: "catalogue");
            return h;
        }

        /// <summary>
        /// Completes a coroutine of the editor by stepping frames; fails after Until's default of
        /// 15 real seconds.
        /// </summary>
        static void Complete(IEnumerator routine)
        {
            bool done = false;
            // The outer iterator yields the inner routine, so done is set only after that routine
            // has finished, not when it first yields.
            IEnumerator Wrap() { yield return routine; done = true; }
            ItemsEditor.ins.StartCoroutine(Wrap());
            Harness.Until(() => done, what: "coroutine");
        }

        /// <summary>
        /// Writes a blank PNG of the given size into the temporary root, beside the unity folder
        /// because of the "..": soda.png goes to root/soda.png. The absolute path is returned so it
        /// can be typed into the file dialog.
        /// </summary>
        static string Png(Harness h, string name, int w, int hgt)
        {
            string path = Path.Combine(h.UnityData, "..", name);
            File.WriteAllBytes(path, new Texture2D(w, hgt).EncodeToPNG());
            return Path.GetFullPath(path);
        }

        [Fact]
        public void AdminEditsTheCatalogueAndTheStoreItemsOfTheirOwnStore()
        {
            using var h = Editor("admin2", "admin123");
            // The seeded catalogue in dropdown order; index 3 is the poster picked on the next
            // line.
            Assert.Equal(new[] { "Coffee -Ex C", "Corn Flakes", "Water 1L", "Summer Poster", "Gift Card" }, Dropdown("dropdownItems").options.Select(o => o.text));
            h.Run("pick dropdownItems 3");
            // The preview is filled asynchronously; the test waits until the preview sprite is 8
            // pixels wide, which it takes to mean B200's thumb is showing.
            Harness.Until(() => ItemsEditor.ins.ImgPreview.sprite.texture.width == 8, what: "B200's thumb");
            // The type is read as the option text at the dropdown's current value, not as the
            // value itself.
            Assert.Equal(("B200", "Summer Poster", "11"), (Field("inputCode"), Field("inputName"), Dropdown("dropdownType").options[Dropdown("dropdownType").value].text));

            // A store item's own fields: the admin's store (2), saved locally and uploaded.
            h.Run("pick dropdownItemsSort 2");
            // Index 2 of the store-items dropdown is A102, at 0.75 in store 2.
            Assert.Equal(("A102", "0.75"), (Field("inputCode2"), Field("inputPrice")));
            h.Run("type inputPrice 0.70", "click BtnUpdate2");
            Harness.Until(() => Status == "Item updated successfully", what: "store item saved");
            // The same new price must appear in the server's StoreItems-2.json and in the local
            // copy, so one update both writes locally and uploads.
            Assert.Equal("0.70", (string)Item(Server(h, "res/stores/StoreItems-2.json"), "A102")["price"]);
            Assert.Equal("0.70", (string)Item(Local("StoreItems-2.json"), "A102")["price"]);

            // A new catalogue item with its bundle (for android) and thumb, picked in the file dialog.
            string bundle = Path.GetFullPath(Path.Combine(h.UnityData, "..", "soda.bundle")), thumb = Png(h, "soda.png", 32, 32);
            // The bundle's content is later compared byte for byte with the server's copy and is
            // not inspected otherwise.
            File.WriteAllText(bundle, "UnityStandInBundle\n0 C300\n1 Can MeshRenderer:Soda_low,Soda_high\n");
            // Bundle OS index 1 is the choice the upload check further down expects in the android
            // folder. The last thumb dialog is cancelled, and the earlier picks must survive it.
            h.Run("click BtnAdd", "type inputCode C300", "type inputName Soda Can", "type inputBrand Fizz", "type inputWeight 0.33",
                "type inputWidth 0.07", "type inputHeight 0.12", "type inputDepth 0.07", "pick dropdownBundleOS 1",
                "click BtnChangeBundle", "type FileBrowser_Path " + bundle, "click FileBrowser_Select",
                "click BtnChangeThumb", "type FileBrowser_Path " + thumb, "click FileBrowser_Select",
                "click BtnChangeThumb", "click FileBrowser_Cancel", "click BtnAddNew"); // a thumb dialog leaves the bundle picked
            // After the add, the list selects the new sixth entry, index 5, and shows its code; 20
            // seconds are allowed because the add also uploads the bundle and thumb.
            Harness.Until(() => Dropdown("dropdownItems").value == 5 && Field("inputCode") == "C300", 20, "item added");
            Assert.Equal("Item`s data updated successfully", Status);
            // The catalogue stores an item's name under the key nam.
            Assert.Equal("Soda Can", (string)Item(Server(h, "db/catalogue.json"), "C300")["nam"]);
            Assert.Equal(File.ReadAllBytes(bundle), File.ReadAllBytes(Path.Combine(h.ServerData, "res/assetbundles/android/C300.bundle")));
            var uploaded = new Texture2D(1, 1);
            // LoadImage resizes the 1x1 texture to the file's size, so a width of 32 shows the
            // uploaded file is the 32x32 PNG that was picked.
            Assert.True(uploaded.LoadImage(File.ReadAllBytes(Path.Combine(h.ServerData, "res/thumbs/C300.png"))));
            Assert.Equal(32, uploaded.width);
            // The thumb is also kept in the local thumb folder, not only uploaded.
            Assert.True(File.Exists(StoreDirectory.LocalAssetItemsThumpPath + "C300.png"));
            JsonNode added = Item(Server(h, "res/stores/StoreItems-2.json"), "C300");
            // The new store item gets id 6, after the five seeded ones, with a price of 1.00 and
            // one layer.
            Assert.Equal((6, "1.00", "1"), ((int)added["id"], (string)added["price"], (string)added["layers"]));

            // Update another item: its catalogue entry changes, the bundle picked for the new item stays with it.
            byte[] cornFlakes = File.ReadAllBytes(Path.Combine(h.ServerData, "res/assetbundles/android/A101.bundle"));
            // Picking index 1 selects Corn Flakes; only its note field is changed before the
            // update.
            h.Run("pick dropdownItems 1", "type inputNote Family size", "click BtnUpdate");
            // Waits for the note on the server and for the list to stand at index 5 again once it
            // has been refreshed.
            Harness.Until(() => (string)Item(Server(h, "db/catalogue.json"), "A101")["note"] == "Family size" && Dropdown("dropdownItems").value == 5, 20, "item updated");
            Assert.Equal(cornFlakes, File.ReadAllBytes(Path.Combine(h.ServerData, "res/assetbundles/android/A101.bundle")));

            // Delete: gone from the catalogue, its thumb deleted on the server.
            h.Run("click BtnDelete");
            // Delete acts on the selected item; both its thumb's removal on the server and a list
            // of five options must be seen.
            Harness.Until(() => !File.Exists(Path.Combine(h.ServerData, "res/thumbs/C300.png")) && Dropdown("dropdownItems").options.Count == 5, 20, "item deleted");
            Assert.Null(Item(Server(h, "db/catalogue.json"), "C300"));

            // Tab from inputName moves the focus to inputBrand, the next field of the form.
            h.Run("type inputName x", "key Tab");
            Assert.Equal("inputBrand", EventSystem.current.currentSelectedGameObject.name);
            // The short wait lets the scene change to the LoginMenu happen before it is checked.
            h.Run("click QuitEditor", "wait 0.2");
            Assert.Equal("LoginMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AddingNeedsEveryRequiredFieldAndTheThumbFollowsAStoreItemOnlyWhenItsFieldsAreFilled()
        {
            using var h = Editor("admin2", "admin123");
            // Every pass starts a fresh add and fills all fields but one with Z and the field
            // name's length (inputCode gets Z9). The status is cleared first, so the assertion
            // sees this pass's message and not the previous one.
            foreach (string missing in required)
            {
                ItemsEditor.ins.txt_Status.text = "";
                h.Run("click BtnAdd");
                h.Run(required.Where(f => f != missing).Select(f => $"type {f} Z{f.Length}").Append("click BtnAddNew").ToArray());
                Assert.Equal("Please fill all fields correctly", Status);
                Assert.True(ItemsEditor.ins.ImgError.activeSelf);
            }
            // After a short wait the server catalogue still holds five entries, so none of the
            // refused adds reached it.
            h.Run("wait 0.3");
            Assert.Equal(5, JsonNode.Parse(Server(h, "db/catalogue.json")).AsArray().Count);

            // NullCheck2: the thumb goes up with a store item's fields only when they are all filled.
            string thumb = Path.Combine(h.ServerData, "res/thumbs/A102.png");
            // The seeded thumb's bytes, to tell later whether the thumb was uploaded again.
            byte[] seeded = File.ReadAllBytes(thumb);
            // A type command with no text clears the expiry date, so the store item saves while
            // one of its fields is empty.
            h.Run("pick dropdownItemsSort 2", "wait 0.3", "type inputE_D", "click BtnUpdate2");
            Harness.Until(() => Status == "Item updated successfully", what: "store item saved");
            // The item itself was saved, yet the thumb is unchanged, and NullCheck2 reports the
            // fields as not all filled.
            Assert.Equal(seeded, File.ReadAllBytes(thumb));
            Assert.False(ItemsEditor.ins.NullCheck2());
            // With an expiry date typed in, the next save also uploads the thumb; the wait ends
            // once the server's bytes differ from the seeded ones.
            h.Run("type inputE_D 2027/01/31", "click BtnUpdate2", "wait 0.5");
            Harness.Until(() => Status == "Item updated successfully" && !seeded.SequenceEqual(File.ReadAllBytes(thumb)), what: "thumb uploaded");
        }

        [Fact]
        public void SuperAdminsStoreChoiceTakesTheCatalogueMerge()
        {
            using var h = Editor("super", "super123");
            // For the super account the editor opens on the store chooser, with the edit buttons
            // hidden until a store is shown.
            Assert.True(ItemsEditor.ins.SelectStoreSection.activeSelf);
            Assert.False(ItemsEditor.ins.ButtonsSection.activeSelf);
            string before1 = Local("StoreItems-1.json");
            // Index 1 of the store dropdown is store 2, which then becomes AdminOwn.
            h.Run("pick dropdownStores 1", "click Show_Editor_Buttons");
            Harness.Until(() => Dropdown("dropdownItemsSort").options.Count == 5 && !ItemsEditor.ins.Frame_Cover.activeSelf, what: "store 2 items");
            Assert.Equal(2, Login.ins.AdminOwn);

            // Adds one catalogue entry, E500, by trimming trailing whitespace and the closing
            // bracket of the server's JSON and appending the element and a new bracket.
            string catalogue = Server(h, "db/catalogue.json").TrimEnd().TrimEnd(']') + ",{\"code\":\"E500\",\"nam\":\"Tea\",\"type\":\"0\"}]";
            Complete(ItemsEditor.ins.Update_StoreItems_JSON(catalogue));
            // The merge is run directly with that text instead of through a server edit.
            JsonArray items = JsonNode.Parse(Local("StoreItems-2.json")).AsArray();
            Assert.Equal(6, items.Count);
            // Existing entries keep their values: A102 remains id 1, price 0.75, layers 0.
            Assert.Equal((1, "0.75", "0"), ((int)Item(Local("StoreItems-2.json"), "A102")["id"], (string)Item(Local("StoreItems-2.json"), "A102")["price"], (string)Item(Local("StoreItems-2.json"), "A102")["layers"]));
            JsonNode tea = Item(Local("StoreItems-2.json"), "E500");
            // The new entry is appended with the next id, 6, a price of 1.00, one layer and an
            // empty dprt.
            Assert.Equal((6, "1.00", "1", ""), ((int)tea["id"], (string)tea["price"], (string)tea["layers"], (string)tea["dprt"]));
            Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), (string)tea["p_d"]);
            // Dates are written yyyy/MM/dd: the production date is today and the expiry date one
            // year later.
            Assert.Equal(DateTime.Now.AddYears(1).ToString("yyyy/MM/dd"), (string)tea["e_d"]);
            // The merged file is uploaded unchanged, and store 1's file is not touched.
            Assert.Equal(Local("StoreItems-2.json"), Server(h, "res/stores/StoreItems-2.json"));
            Assert.Equal(before1, Local("StoreItems-1.json"));
            // The in-memory store items also end with the added entry.
            Assert.Equal("E500", StoreData.ins.storeItems.Last().code);
        }

        [Fact]
        public void ServerFailuresShowTheErrorAndUploadsReportTheirStatus()
        {
            using var h = Editor("admin2", "admin123");
            // Fills every required field and uses the code A100, which the catalogue already
            // holds; the server refuses it and the existing A100 keeps its name.
            h.Run(new[] { "click BtnAdd" }.Concat(required.Select(f => $"type {f} {(f == "inputCode" ? "A100" : "Again")}")).Append("click BtnAddNew").ToArray());
            Harness.Until(() => Status == "Error updating data, please try later", what: "error");
            Assert.True(ItemsEditor.ins.ImgError.activeSelf);
            Assert.False(ItemsEditor.ins.ImgTick.activeSelf);
            Assert.Equal("Coffee -Ex C", (string)Item(Server(h, "db/catalogue.json"), "A100")["nam"]);

            BundleThumbsManager m = BundleThumbsManager.ins;
            // Status is cleared first, so its value afterwards shows that UploadThumb itself sets
            // it; with a null sprite the call still reports success.
            m.status = false;
            Complete(m.UploadThumb(null, "A100"));
            Assert.True(m.status);
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            Complete(m.UploadThumb(sprite, "A100"));
            Assert.True(m.status);
            // Once the server has stopped, the same upload reports failure, shows its message and
            // turns on the error image.
            h.Server.StopAsync().Wait();
            Complete(m.UploadThumb(sprite, "A100"));
            Assert.False(m.status);
            Assert.Equal("Failed uploading thumb image ... ", Status);
            Assert.True(ItemsEditor.ins.ImgError.activeSelf);
        }
    }
}
