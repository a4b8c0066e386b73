// The three scenes the code loads, as blank placeholders built in code, and the `add` command's objects.
using System;
using System.IO;
using System.Linq;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.XR.Interaction.Toolkit.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Must run before any of these names is loaded, as Program.Main does before LoadSceneNow.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterScene("LoginMenu", LoginMenu);
            SceneManager.RegisterScene("Supermarket", Supermarket);
            SceneManager.RegisterScene("ItemsEditor", ItemsEditor);
        }

        /// <summary>`add SCRIPT`: a new object with that script, its references filled, as a manual check added in the editor.</summary>
        public static void Add(string script)
        {
            // Matches on the class name alone among the game assembly's MonoBehaviour types. When
            // several share the name, the first one returned is used.
            Type type = SceneBuilder.Game.GetTypes().FirstOrDefault(t => t.Name == script && typeof(MonoBehaviour).IsAssignableFrom(t));
            if (type == null) { Console.WriteLine("> no script named " + script); return; }
            Engine.Build(() =>
            {
                // A fresh builder has an empty name table, so Obj always makes a new object named
                // after the script, even when the scene already holds one of that name.
                var b = new SceneBuilder();
                Component added = b.Obj(script, type).GetComponent(type);
                // ServerTest's store file: a local store layout, as the login scene saves them.
                if (added is ServerTest test)
                    test.storeJson = new TextAsset(File.ReadAllText(Directory.GetFiles(StoreDirectory.LocalAssetsPath, "Store-*.json").OrderBy(f => f).First()));
                // Fill runs after storeJson is set and skips non-null references, so the store
                // file is kept. The file is the alphabetically first Store-*.json, and First
                // throws when there is none.
                b.Fill(added);
            });
        }

        /// <summary>
        /// Shared by every scene: the camera tagged MainCamera, plus an EventSystem only when the
        /// scene has none yet.
        /// </summary>
        static void Common(SceneBuilder b)
        {
            GameObject cam = b.Obj("Main Camera", typeof(Camera));
            cam.tag = "MainCamera";
            if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null) b.Obj("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        }

        static void LoginMenu()
        {
            // One builder per scene, so names resolve to the same object throughout this method.
            // The later Obj("EventSystem") and Obj("Main Camera") calls return the objects Common
            // made.
            var b = new SceneBuilder();
            Common(b);
            b.Script<GetPlatformType>();
            b.Script<StoreData>();
            b.Script<JSONComparer>();
            b.Script<GetUsersData>();
            b.Script<AddUser>();
            b.Script<TrackProgress>();
            b.Script<AvatarDownloader>().char_Btn = b.Prefab("char_Btn", p =>
            {
                SceneBuilder.Child(p, "Name", typeof(Text));
                SceneBuilder.Child(p, "Picture", typeof(Image));
                SceneBuilder.Child(p, "Index", typeof(Text));
                SceneBuilder.Child(p, "OnDisk", typeof(Image));
            }, typeof(Button));
            Login login = b.Script<Login>();
            b.Script<MainMenuUI>();
            SwitchLoginCanvasMode canvasMode = b.Script<SwitchLoginCanvasMode>();
            // Adds the input-system UI modules to Common's EventSystem, next to its
            // StandaloneInputModule.
            canvasMode.eventSystem = b.Obj("EventSystem", typeof(InputSystemUIInputModule), typeof(XRUIInputModule));
            canvasMode.mainCamera = b.Obj("Main Camera").GetComponent<Camera>();
            XRLoginParts(b, canvasMode);
            // Fill comes after the explicit assignments, so only references still null get
            // placeholders. The lines after it rely on those placeholders, such as
            // login.Input_User and the frames.
            b.Fill();
            login.inputFields.AddRange(new[] { login.Input_User, login.Input_Password });
            foreach (GameObject hidden in new[] { login.Store_Frame, login.Register_Frame, login.Register_Frame2, login.Activation_Frame, login.Img_Load,
                login.Img_Load_Shopping, login.Img_Register_load, login.Img_Activation_load, login.Login_Instructions })
                hidden.SetActive(false);
            login.Btn_Start_Shopping.onClick.AddListener(login.Select_Store);
            Unfill(b.Script<AvatarDownloader>(), "loadedAvatar"); // set when an avatar loads; Select_Store loads the default when null
            login.tgl_NeverShow.onValueChanged.AddListener(_ => login.Save_Tutorial_Info());
            // Wire runs last so that objects already named after a method are respected. A name
            // held by an object without a Selectable gets no button.
            b.Wire();
        }
    }
}
