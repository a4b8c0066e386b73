/*
 * Exercises the LoginMenu scene against the in-process server: customer and admin logins, refused
 * logins, remember-me, keyboard focus and submit, registration with activation by a code, and
 * choosing and downloading an avatar. Loaded waits until store data and user rows have arrived,
 * LogIn types the credentials and allows half a second for the answer, and Code reads the
 * activation codes file the server writes. Status reads the scene's status label, so every check
 * compares the message the user would see.
 */
using System.IO;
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
    public class LoginMenuTests
    {
        /// <summary>
        /// The login menu's status is a UI Text, not a TMP field.
        /// </summary>
        static string Status => Harness.Find("txt_Status").GetComponent<Text>().text;
        static Harness Loaded()
        {
            var h = new Harness();
            Harness.Until(() => StoreData.ins.storeDataIsLoaded && GetUsersData.ins.tableData.rows?.Count > 0, what: "start-up data");
            return h;
        }
        /// <summary>
        /// Half a second covers a login answer from the local server; checks that need a later
        /// state wait with Until instead.
        /// </summary>
        static void LogIn(Harness h, string user, string pass) =>
            h.Run($"type Input_User {user}", $"type Input_Password {pass}", "click Btn_Login", "wait 0.5");
        /// <summary>
        /// Returns null until the server has written codes.json and an entry for this id, so
        /// waiting for a non-null value waits for the code to be issued.
        /// </summary>
        string Code(Harness h, string id)
        {
            string codes = Path.Combine(h.ServerData, "db/codes.json");
            return File.Exists(codes) ? JsonNode.Parse(File.ReadAllText(codes))[id]?.ToString() : null;
        }

        [Fact]
        public void CustomerLogsInAndGetsTheStoreFrame()
        {
            using var h = Loaded();
            LogIn(h, "customer", "shop123");
            Assert.True(Harness.Find("Store_Frame").activeSelf);
            // The seeded customer account has user id 1.
            Assert.Equal(1, Login.ins.userID);
        }

        [Fact]
        public void FailedLoginsGiveTheirMessagesAndTheFieldsComeBack()
        {
            using var h = Loaded();
            // An empty form gets its message after only 0.2 seconds, without the longer login
            // wait.
            h.Run("click Btn_Login", "wait 0.2");
            Assert.Equal("Please fill all information", Status);
            LogIn(h, "customer", "wrong");
            Assert.Equal("Wrong credentials, Check username or password", Status);
            // After a refused login the button and the user field can be used again.
            Assert.True(Login.ins.Btn_Login.interactable && Login.ins.Input_User.interactable);
            Assert.False(Harness.Find("Store_Frame").activeSelf);
            // Values written on the device are no account the server knows, and give no admin rights.
            PlayerPrefs.SetString("User", "mallory"); PlayerPrefs.SetString("Pass", "x"); PlayerPrefs.SetInt("AdminOwn", 2);
            LogIn(h, "mallory", "x");
            Assert.Equal("Wrong credentials, Check username or password", Status);
            Assert.Equal("LoginMenu", SceneManager.GetActiveScene().name);
            // An account that exists but is not yet activated opens the activation frame, and the
            // server issues a code for user id 4.
            LogIn(h, "newbie", "newbie123");
            Assert.Equal("Activate your account", Status);
            Harness.Until(() => Harness.Find("Activation_Frame").activeSelf, what: "activation frame");
            Harness.Until(() => Code(h, "4") != null, what: "activation code");
        }

        [Fact]
        public void AdminsGoToTheItemsEditor()
        {
            using var h = Loaded();
            LogIn(h, "admin2", "admin123");
            Harness.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor", what: "ItemsEditor");
            Assert.Equal(2, Login.ins.AdminOwn);
            // Both the admin's store number and the selected store name follow the account's own
            // store, 2.
            Assert.Equal("Store_2", Login.ins.Selected_Store);
        }

        [Fact]
        public void RememberMeFillsTheNameAtTheNextStartAndKeepsNoPassword()
        {
            // The first session is disposed, which resets the engine and stops the server, before
            // a second start without a new Harness; the remembered name must therefore come from
            // what the first session stored.
            using (var h = Loaded())
            {
                h.Run("click tgl_Remember");
                LogIn(h, "admin2", "admin123");
                Harness.Until(() => SceneManager.GetActiveScene().name == "ItemsEditor", what: "ItemsEditor");
            }
            Engine.Reset();
            SceneManager.LoadSceneNow("LoginMenu");
            Harness.Frame();
            Assert.Equal("admin2", Login.ins.Input_User.text);
            Assert.Equal("", Login.ins.Input_Password.text);
            // Remember-me keeps the name only; no password key is left in PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("Pass"));
        }

        [Fact]
        public void EnterLogsInAndTabMovesFocus()
        {
            using var h = Loaded();
            // Tab from the password field wraps the focus back to the user field.
            h.Run("type Input_User customer", "type Input_Password shop123", "key Tab");
            Assert.Equal(Login.ins.Input_User.gameObject, EventSystem.current.currentSelectedGameObject);
            // Return submits the login from the keyboard, as the button does.
            h.Run("key Return", "wait 0.5");
            Assert.True(Harness.Find("Store_Frame").activeSelf);
        }

        /// <summary>
        /// Fills all six registration fields and clicks register; the email is the one value
        /// callers vary.
        /// </summary>
        static void Register(Harness h, string email) => h.Run("type Input_New_User dana", "type Input_New_Password pw1", "type Input_Phone 555",
            "type Input_email " + email, "type Input_Address 1 Road", "type Input_City Irbid", "click Btn_Register");

        [Fact]
        public void RegisteringAndActivatingLetsTheUserLogIn()
        {
            using var h = Loaded();
            Register(h, "dana@example.com");
            Harness.Until(() => Status == "Your account has been created, Activate it", what: Status);
            Assert.True(Harness.Find("Activation_Frame").activeSelf);
            // The id the new account received is the key under which its activation code appears.
            string id = AddUser.ins.RegisteredUser;
            Harness.Until(() => Code(h, id) != null, what: "activation code");
            // An empty OTP is refused locally; a wrong one is refused by the server; the issued
            // code activates the account.
            h.Run("click Btn_Activate", "wait 0.2");
            Assert.Equal("Enter OTP correctly !", Status);
            h.Run("type Input_OTP 000000", "click Btn_Activate");
            Harness.Until(() => Status == "Wrong activation number, check OTP and try later", what: Status);
            h.Run($"type Input_OTP {Code(h, id)}", "click Btn_Activate");
            Harness.Until(() => Status == "User account activated successfully , log in", what: Status);
            LogIn(h, "dana", "pw1");
            Assert.True(Harness.Find("Store_Frame").activeSelf);
        }

        [Fact]
        public void RegisterChecksEveryFieldAndTheName()
        {
            using var h = Loaded();
            // An email without @ is refused.
            Register(h, "dana.example.com");
            Assert.Equal("Please fill all information correctly", Status);
            // A city of only a space is refused too.
            h.Run("type Input_email dana@example.com", "type Input_City  ", "click Btn_Register");
            Assert.Equal("Please fill all information correctly", Status);
            h.Run("type Input_City Irbid", "type Input_Phone +962 555", "click Btn_Register");
            Assert.Equal("Please fill all information correctly", Status); // a phone that is no whole number
            // A refused form leaves the register button usable.
            Assert.True(Login.ins.Btn_Register.interactable);
            h.Run("type Input_Phone 555");
            // With every field valid, the name Customer is reported as taken although the seeded
            // account is customer.
            h.Run("type Input_City Irbid", "type Input_New_User Customer", "click Btn_Register");
            Harness.Until(() => Status == "User exists, try another name", what: Status);
        }

        [Fact]
        public void AvatarIsChosenDownloadedAndShoppingOpensWithAStore()
        {
            using var h = Loaded();
            LogIn(h, "customer", "shop123");
            // Two avatar buttons appear; shopping stays disabled until an avatar has been chosen
            // and downloaded.
            Harness.Until(() => AvatarDownloader.ins.char_BtnList.Count == 2, what: "avatar buttons");
            Assert.False(Login.ins.Btn_Start_Shopping.interactable);
            h.Run("click Avatar_Casual");
            Assert.Equal("Avatar_Casual", AvatarDownloader.ins.Char_Name_Preview.text);
            // A download that fails leaves shopping open with the avatar already loaded.
            string casual = Path.Combine(h.ServerData, "res/characters/Avatar_Casual");
            // The avatar file is moved aside on the server so the download fails, and moved back
            // afterwards.
            File.Move(casual, casual + ".away");
            h.Run("pick dropdown_Stores 1", "click Download_Avatar");
            // The download button becomes usable again after the failure.
            Harness.Until(() => AvatarDownloader.ins.downloadAvatar_Btn.interactable, what: "failed download");
            // Even after the failure, an avatar counts as downloaded and shopping is enabled, as
            // the comment above states.
            Assert.True(AvatarDownloader.ins.is_Avatar_Downloaded && Login.ins.Btn_Start_Shopping.interactable);
            Assert.Equal("Start Shopping", Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text);
            File.Move(casual + ".away", casual);
            h.Run("click Download_Avatar");
            // The second download succeeds, and the button then reads Ready to use.
            Harness.Until(() => AvatarDownloader.ins.downloadAvatar_Btn.GetComponentInChildren<Text>().text == "Ready to use", what: "avatar download");
            h.Run("wait 0.2");
            Assert.True(File.Exists(StoreDirectory.AvatarPath + "Avatar_Casual"));
            Assert.NotNull(AvatarDownloader.ins.loadedAvatar);
            // The store dropdown's index 2 selects store id 2.
            h.Run("pick dropdown_Stores 2");
            Assert.Equal(2, StoreData.ins.selected_store_id);
            Assert.True(Login.ins.Btn_Start_Shopping.interactable);
        }
    }
}
