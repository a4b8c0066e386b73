/*
 * Lists character thumbnails from a server script, downloads the chosen character's asset bundle
 * into a local avatar folder, and loads that bundle's first GameObject as the avatar. Enabling the
 * component first fetches the default avatar if it is not on disk. It then has LoadCharThumbs
 * build one button per thumbnail. A click goes to Choose_Avatar, which either loads the local file
 * or enables the download button that calls Download_Avatar. DownloadAvatar and
 * LoadAssetBundleFromFile share Char_Name_Preview.text as the avatar file name, along with bundle,
 * loadedAvatar and is_Avatar_Downloaded, and they drive the Start Shopping button on Login.ins.
 */
using LitJson;
using SimpleFileBrowser;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace StoreManeger
{
    public class AvatarDownloader : MonoBehaviour
    {
        /// <summary>
        /// Set by the last instance to run Awake; other scripts reach this component through it.
        /// </summary>
        public static AvatarDownloader ins;
        public GameObject char_Btn;
        public GameObject char_Container;
        public GameObject char_ContainerCover;
        public Image Char_Preview;
        public Text Char_Name_Preview;
        public int selected_char_id = 0;
        public Button downloadAvatar_Btn;
        /// <summary>
        /// Bundle currently held; LoadAssetBundleFromFile unloads it before loading another.
        /// </summary>
        public AssetBundle bundle;
        /// <summary>
        /// First asset of the loaded bundle when that asset is a GameObject; a failed load leaves
        /// the earlier value in place.
        /// </summary>
        public GameObject loadedAvatar;
        /// <summary>
        /// Read with StoreData.ins.selected_store_id to decide whether Start Shopping may be
        /// pressed.
        /// </summary>
        public bool is_Avatar_Downloaded = false;
        void Awake()
        {
            ins = this;

        }
        void OnEnable()
        {
            if (!File.Exists(StoreDirectory.AvatarPath + StoreDirectory.defaultAvatar))//make sure that there is an avatar in the path , if not download the default one ;
            {
                StoreData.ins.Status = "Getting default avatar ...";
                // Set before the coroutine starts because DownloadAvatar builds its URL and file
                // path from this text.
                Char_Name_Preview.text = StoreDirectory.defaultAvatar;
                StartCoroutine(DownloadAvatar());
                char_ContainerCover.SetActive(true);
            }
            StartCoroutine(LoadCharThumbs());
            // Set true at once; when a download was started above, its loop sets this back to
            // false after its first frame, until the request ends.
            is_Avatar_Downloaded = true;
        }
        /// <summary>
        /// Buttons made by LoadCharThumbs, kept so Clear_char_Container can destroy them before the
        /// next listing.
        /// </summary>
        public List<GameObject> char_BtnList = new List<GameObject>();
        /// <summary>
        /// Shape for JsonUtility: the response must be a JSON object whose "images" field is an
        /// array of thumbnail file names.
        /// </summary>
        [System.Serializable] public class CharThumbsList { public List<string> images; }
        public IEnumerator LoadCharThumbs()
        {
            // Old buttons are removed first so enabling again does not duplicate the list.
            Clear_char_Container();

            //getting the list from php file;
            using UnityWebRequest listRequest = UnityWebRequest.Get(StoreDirectory.PhpPath + "Char_Thumbs.php");
            yield return listRequest.SendWebRequest();
            // A failed listing makes no buttons and skips Refresh_Avatar_Buttons.
            if (listRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Failed to retrieve file list: " + listRequest.error);
            }
            else//if Sucessfully done;
            {
                string jsonResponse = listRequest.downloadHandler.text;
                CharThumbsList fileList = JsonUtility.FromJson<CharThumbsList>(jsonResponse);
                List<string> imageFiles = fileList.images;

                // Load each file from the downloaded list...;
                foreach (string fileName in imageFiles)
                {
                    // Example: "Bob.png" is fetched from WebAssetsPath +
                    // "characters/thumbs/Bob.png".
                    string charThumbUrl = StoreDirectory.WebAssetsPath + "characters/thumbs/" + fileName;

                    using UnityWebRequest imageRequest = UnityWebRequestTexture.GetTexture(charThumbUrl);
                    // Thumbnails load one after another; a failed one is logged and skipped while
                    // the rest still load.
                    yield return imageRequest.SendWebRequest();

                    if (imageRequest.result == UnityWebRequest.Result.Success)
                    {
                        Texture2D texture = DownloadHandlerTexture.GetContent(imageRequest);
                        GameObject NewbtnClone = Instantiate(char_Btn, char_Container.transform);
                        char_BtnList.Add(NewbtnClone);

                        // Every ".png" is removed, so "Bob.png" becomes "Bob"; this name is the
                        // avatar's file name on disk and on the server.
                        string char_Name = fileName.Replace(".png", "");
                        // Child layout the class relies on: 0 name text, 1 thumbnail image, 2
                        // sibling index text, 3 marker image shown when the avatar file exists.
                        NewbtnClone.transform.GetChild(0).GetComponent<Text>().text = char_Name;
                        NewbtnClone.transform.GetChild(1).GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                        NewbtnClone.transform.GetChild(2).GetComponent<Text>().text = NewbtnClone.transform.GetSiblingIndex().ToString();
                        // The lambda captures this iteration's char_Name, so each button passes
                        // its own name.
                        NewbtnClone.GetComponent<Button>().onClick.AddListener(() => { Choose_Avatar(char_Name); });
                        NewbtnClone.name = char_Name;
                        // Choose_Avatar only acts when the selected object carries this tag.
                        NewbtnClone.tag = "Char_Btn";// here we set the tag 
                    }
                    else
                    {
                        Debug.LogError("Failed to download char thumbs: " + imageRequest.error);
                    }
                }
                // Runs after all thumbnails, marking each button by whether its avatar file
                // exists.
                Refresh_Avatar_Buttons();
            }
        }
        void Refresh_Avatar_Buttons()
        {
            // Goes over every child of the container, not only char_BtnList, so each child needs
            // the four-child layout.
            foreach (Transform t in char_Container.transform)
            {
                var btnGm = t.gameObject;
                // Same path DownloadAvatar writes to: AvatarPath plus the name in child 0.
                if (File.Exists(StoreDirectory.AvatarPath + btnGm.transform.GetChild(0).GetComponent<Text>().text))
                {
                    // On disk: marker fully opaque, thumbnail untinted.
                    btnGm.transform.GetChild(3).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                    btnGm.transform.GetChild(1).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                }
                else
                {
                    // Not on disk: marker alpha 0 hides it and the thumbnail gets a reduced red
                    // channel.
                    btnGm.transform.GetChild(3).GetComponent<Image>().color = new Color32(255, 255, 255, 0);
                    btnGm.transform.GetChild(1).GetComponent<Image>().color = new Color32(170, 255, 255, 255);
                }
            }
        }
        void Clear_char_Container()
        {
            foreach (GameObject btn in char_BtnList)
            {
                Destroy(btn);
            }
            char_BtnList.Clear();
        }
        public void Download_Avatar()
        {
            // The button is disabled right after starting, so a second click cannot start another
            // download.
            StartCoroutine(DownloadAvatar());
            downloadAvatar_Btn.interactable = false;
            char_ContainerCover.SetActive(true);
        }
        IEnumerator DownloadAvatar()
        {
            // The URL, the saved file and the loaded bundle all come from Char_Name_Preview.text,
            // so the name has to stay the same while the request runs.
            string aseetsURL = StoreDirectory.webAvatarPath + Char_Name_Preview.text;
            using UnityWebRequest request = UnityWebRequest.Get(aseetsURL);
            // Not yielded on; the loop below polls isDone so progress can be shown each frame.
            request.SendWebRequest();
            while (!request.isDone)
            {
                // downloadProgress runs from 0 to 1, so 0.4567 shows as "Please wait : 45.67%".
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = $"Please wait : {request.downloadProgress * 100f:F2}%";

                yield return null;
                // Runs after each frame's yield, keeping shopping blocked until the loop sees the
                // request done.
                is_Avatar_Downloaded = false;
                Login.ins.Btn_Start_Shopping.interactable = false;
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = $"Please wait : {request.downloadProgress * 100f:F2}%";

            }
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error downloading AssetBundle: " + request.error);
                downloadAvatar_Btn.interactable = true;
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Download Avatar";

                // The avatar loaded before, if any, still serves for shopping.
                is_Avatar_Downloaded = loadedAvatar != null;
                // Shopping needs both an avatar and a chosen store (selected_store_id above 0).
                Login.ins.Btn_Start_Shopping.interactable = is_Avatar_Downloaded && StoreData.ins.selected_store_id > 0;
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Start Shopping";

            }
            else
            {
                // Disable the download button 
                downloadAvatar_Btn.interactable = false;
                downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Ready to use";


                // Written under AvatarPath with the avatar name, the path File.Exists checks in
                // Refresh_Avatar_Buttons and Choose_Avatar; an existing file is overwritten.
                File.WriteAllBytes(StoreDirectory.AvatarPath + Char_Name_Preview.text, request.downloadHandler.data);
                Debug.Log("AssetBundle downloaded and saved to: " + StoreDirectory.AvatarPath + Char_Name_Preview.text);

                // Loading runs as its own coroutine; is_Avatar_Downloaded below is set without
                // waiting for it.
                StartCoroutine(LoadAssetBundleFromFile(Char_Name_Preview.text));

                //let the user continue to shopping 
                is_Avatar_Downloaded = true;

                // Without a chosen store the button keeps its state.
                if (StoreData.ins.selected_store_id > 0)
                {
                    Login.ins.Btn_Start_Shopping.interactable = true;
                }
                Login.ins.Btn_Start_Shopping.GetComponentInChildren<Text>().text = "Start Shopping";
            }
            // Hidden on both success and failure.
            char_ContainerCover.SetActive(false);
        }
        /// <summary>
        /// Re-marks the buttons so a newly saved file shows as present, then loads the bundle at
        /// AvatarPath + AvatarName and keeps its first asset if it is a GameObject.
        /// </summary>
        public IEnumerator LoadAssetBundleFromFile(string AvatarName)
        {
            Refresh_Avatar_Buttons();

            if (bundle != null) //clear the bundle before loading a new avatar 
            {
                // Unload(true) also destroys objects already loaded from the old bundle; Unity
                // will not load a bundle that is still loaded, so this comes before LoadFromFile.
                bundle.Unload(true);
                bundle = AssetBundle.LoadFromFile(StoreDirectory.AvatarPath + AvatarName);

                // Yields once before the bundle's assets are read.
                yield return bundle;
                // A file that is no bundle (null) or a bundle without assets loads no avatar.
                if (bundle != null && bundle.GetAllAssetNames().Length > 0 && bundle.LoadAsset(bundle.GetAllAssetNames()[0]) is GameObject)
                {
                    loadedAvatar = bundle.LoadAsset(bundle.GetAllAssetNames()[0]) as GameObject;
                }

                if (loadedAvatar == null)
                {
                    Debug.LogError("Failed to load AssetBundle from file.");
                }
                else
                {
                    Debug.Log("AssetBundle loaded successfully from file!");
                }

            }
            else
            {
                if (bundle == null)
                {
                    bundle = AssetBundle.LoadFromFile(StoreDirectory.AvatarPath + AvatarName);
                }

                yield return bundle;

                if (bundle != null && bundle.GetAllAssetNames().Length > 0 && bundle.LoadAsset(bundle.GetAllAssetNames()[0]) is GameObject)
                {
                    loadedAvatar = bundle.LoadAsset(bundle.GetAllAssetNames()[0]) as GameObject;
                }

                if (loadedAvatar == null)
                {
                    Debug.LogError("Failed to load AssetBundle from file.");
                }
                else
                {
                    Debug.Log("Avatar Bundle loaded successfully from file!");

                }
            }
        }
        /// <summary>
        /// AvatarName is the clicked button's char_Name; the preview text and sprite come from
        /// children 0 and 1 of the selected object, which hold the same name and thumbnail.
        /// </summary>
        void Choose_Avatar(string AvatarName)
        {
            // Ignores selections that are not avatar buttons.
            if (EventSystem.current.currentSelectedGameObject.tag == "Char_Btn")
            {
                Char_Name_Preview.text = EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().text;
                Char_Preview.sprite = EventSystem.current.currentSelectedGameObject.transform.GetChild(1).GetComponent<Image>().sprite;

                // check if we have this char on our system 
                if (File.Exists(StoreDirectory.AvatarPath + AvatarName))
                {
                    print("Character ready to use");
                    downloadAvatar_Btn.interactable = false;
                    downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Ready to use";
                    StartCoroutine(LoadAssetBundleFromFile(Char_Name_Preview.text));


                }
                else
                {
                    print("Character needs to be downloaded");
                    downloadAvatar_Btn.interactable = true;
                    downloadAvatar_Btn.GetComponentInChildren<Text>().text = "Download Avatar";
                }

            }

        }
    }
}
