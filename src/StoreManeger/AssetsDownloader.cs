/*
 * Loads store item assets by item code, preferring files already on disk and downloading only what
 * is missing. DownloadAsset first tries Load_From_Local. On a miss, it fetches a bundle (type "0")
 * or a PNG image (type "11"), writes it through Save_To_Local, and reloads it from disk so both
 * routes end in the same loader. Thumbnails are fetched by a separate coroutine that the caller
 * does not wait for. Loaded prefabs are kept in loadedAssets, and their high-detail materials in
 * assetsHighMats, both keyed by code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

namespace StoreManeger
{
    public class AssetsDownloader : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the last instance to wake is the one others reach.
        /// </summary>
        public static AssetsDownloader ins;

        /// <summary>
        /// Keyed by item code; the first prefab stored for a code is kept, and later loads of that
        /// code leave it unchanged.
        /// </summary>
        public Dictionary<string, GameObject> loadedAssets = new Dictionary<string, GameObject>();
        public Dictionary<string, Material> assetsHighMats = new Dictionary<string, Material>();

        public string Download_Path;

        public string Download_Thumb_Path;

        /// <summary>
        /// Written by the loaders, never read here: .05 after a bundle loads from disk, .35 after
        /// any miss or unsupported type, and left unchanged when an image is found.
        /// </summary>
        public float DelayTime = .5f;

        public delegate void CallBack();
        public delegate void BCallBack<T>(bool isOK);
        public delegate void DCallBack<T>(bool authenticated, string FeedbackMessage, T type);

        private bool Does_Exist;

        void Awake()
        {
            ins = this;
        }

        public void DownloadThumpAndAssign(string code, RawImage img)
        {
            // The img argument is not passed on; this only starts DownloadAsset for the code with
            // no result callback.
            StartCoroutine(DownloadThumpAndAssign_IE(code, img));
        }

        public IEnumerator DownloadThumpAndAssign_IE(string code, RawImage img)
        {
            yield return StartCoroutine(DownloadAsset(code, null));
            yield return null;
        }

        /// <summary>
        /// The result callback runs once when the asset loads from disk, or once at the end after a
        /// download attempt, with true only if the file then loads from disk.
        /// </summary>
        public IEnumerator DownloadAsset(string code, System.Action<bool> result = null)
        {
            //Download assetbundle
            bool status = false;

            //Check the local asst bundle
            yield return null;
            // Waits one frame first, then dispatches on type inside Load_From_Local, which throws
            // for a code missing from itemsCodeDictionary.
            if (Load_From_Local(code))
            {
                status = true;
                result?.Invoke(status);
            }
            else
            {
                var type = StoreData.itemsCodeDictionary[code].info.type;
                switch (type)
                {
                    case "0"://3D Object
                        // The URL is the web bundle folder followed directly by the code and
                        // ".bundle", so the folder string must end in a separator.
                        using (UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.WebAssetBundlesPath + code + ".bundle"))
                        {
                            yield return www.SendWebRequest();

                            if (www.result != UnityWebRequest.Result.Success)
                            {
                                Debug.Log(www.result);
                                print("Check if local file exist ...");
                                status = false;
                            }
                            else
                            {
                                Save_To_Local("Bundle", www.downloadHandler.data, StoreDirectory.LocalAssetBundlesPath, code);

                                print("Saved To Local : " + code);

                                // Reloads from disk so the downloaded bundle is processed the same
                                // way as a cached one; a bundle that could not be saved fails here.
                                status = Load_From_Local(code);
                            }

                            yield return new WaitForEndOfFrame();
                        }
                        // Started without waiting, so the result below can arrive before the
                        // thumbnail is saved; thumbnail failures never change status.
                        StartCoroutine(DownloadThumb(code));

                        Debug.Log("The Asset (" + code + ") is downloaded");

                        // Each download adds half a second before the callback; a cache hit skips
                        // this delay.
                        yield return new WaitForSeconds(0.5f);
                        break;

                    case "11"://2D Image
                        using (UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.WebAssetBundlesImgPath + code + ".png"))
                        {
                            yield return www.SendWebRequest();

                            if (www.result != UnityWebRequest.Result.Success)
                            {
                                Debug.Log(www.result);
                                print("Check if local file exist ...");
                                status = false;
                            }
                            else
                            {
                                Save_To_Local("Image", www.downloadHandler.data, StoreDirectory.LocalAssetBundlesImgPath, code);

                                print("Image Saved To Local : " + code);

                                // LoadAssetImage only checks that the saved file exists, so a save
                                // that failed reports false here.
                                status = Load_From_Local(code);
                            }

                            yield return new WaitForEndOfFrame();
                        }
                        StartCoroutine(DownloadThumb(code));

                        Debug.Log("The Asset (" + code + ") is downloaded");

                        yield return new WaitForSeconds(0.5f);
                        break;

                    // An unsupported type does no network work, and the callback gets false.
                    default:
                        print("Unsupported item type: " + type);
                        break;
                }
                result?.Invoke(status);
            }
        }

        /// <summary>
        /// Saves the thumbnail to the local thumbnail folder on success; on failure it only logs,
        /// and nothing reports back to the caller.
        /// </summary>
        public IEnumerator DownloadThumb(string code)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(StoreDirectory.WebAssetItemsThumpPath + code + ".png"))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(request.result.ToString() + request.downloadHandler.text);
                    print("Check if local file exist ...");
                }
                else
                {
                    Save_To_Local("Thumbs", request.downloadHandler.data, StoreDirectory.LocalAssetItemsThumpPath, code);
                }
            }
        }

        // Save Bundle
        void Save_To_Local(string SaveType, byte[] data, string path, string code)
        {
            if (SaveType == "Bundle")
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                try
                {
                    // path and code are joined directly, so path must end with a directory
                    // separator.
                    File.WriteAllBytes(path + code + ".bundle", data);

                    Debug.Log("Done saveing Bundle");
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed To Save Data");
                    Debug.LogWarning("Error: " + e.Message);
                }
            }

            if (SaveType == "Thumbs")
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                try
                {
                    File.WriteAllBytes(path + code + ".png", data);

                    Debug.Log("Done saveing thumbs");
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed To Save Data");
                    Debug.LogWarning("Error: " + e.Message);
                }
            }

            if (SaveType == "Image")
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                try
                {
                    File.WriteAllBytes(path + code + ".png", data);

                    Debug.Log("Done saveing Image");
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed To Save Data");
                    Debug.LogWarning("Error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Dispatches on the item's type string: "0" to the bundle loader, "11" to the image check,
        /// and anything else fails at once with DelayTime set to .35.
        /// </summary>
        private bool Load_From_Local(string code)
        {
            var type = StoreData.itemsCodeDictionary[code].info.type;

            switch (type)
            {
                case "0":
                    return LoadAssetBundle(code);
                case "11":
                    return LoadAssetImage(code);
                default:
                    print("Unsupported item type: " + type);
                    DelayTime = .35f;
                    return false;
            }
        }

        private bool LoadAssetBundle(string code)
        {
            if (File.Exists(StoreDirectory.LocalAssetBundlesPath + code + ".bundle"))
            {
                AssetBundle assetBundle = AssetBundle.LoadFromFile(StoreDirectory.LocalAssetBundlesPath + code + ".bundle");

                // Only the first asset name in the bundle is used, so the bundle must hold at
                // least one asset; when it is not a GameObject, nothing is cached but the call
                // still returns true.
                if (assetBundle.LoadAsset(assetBundle.GetAllAssetNames()[0]) is GameObject)
                {
                    GameObject newItem = assetBundle.LoadAsset(assetBundle.GetAllAssetNames()[0]) as GameObject;

                    //Material rePlace
                    Material[] loadedMats = new Material[0];
                    // Each renderer's material list is treated as two halves: the first len slots
                    // are the low-detail materials, the next len slots the high-detail ones.
                    Renderer[] meshRenders = newItem.transform.GetComponentsInChildren<Renderer>();

                    for (int i = 0; i < meshRenders.Length; i++)
                    {
                        //Get material of a gameObject
                        loadedMats = meshRenders[i].sharedMaterials;

                        //Divid the materials amout by 2
                        int len = loadedMats.Length / 2;

                        // For example, 4 materials give len 2: slots 0 and 1 are kept on the
                        // renderer, and slots 2 and 3 are cached as high materials. With 5, len is
                        // 2 and the fifth slot is neither kept nor cached.
                        Material[] newMats = new Material[len];

                        for (int j = 0; j < loadedMats.Length; j++)
                        {
                            // The check is case-sensitive, and it repeats the same half-copy for
                            // every matching material; newMats gets its entries only in this
                            // branch.
                            if (loadedMats[j].name.Contains("low"))//low
                            {
                                Shader simpleLitShader = Shader.Find("Universal Render Pipeline/Simple Lit");

                                for (int k = 0; k < len; k++)
                                {
                                    loadedMats[k].shader = simpleLitShader;
                                    newMats[k] = loadedMats[k];
                                }

                            }
                            else//high
                            {
                                // Shader.Find only finds shaders that are included in the build.
                                Shader litShader = Shader.Find("Universal Render Pipeline/Lit");
                                for (int k = 0; k < len; k++)
                                {
                                    // The key is the code, the renderer's index and the material's
                                    // index, such as "A12_1_0", so each renderer records its own.
                                    if (!assetsHighMats.ContainsKey(code + "_" + i + "_" + k))
                                    {
                                        loadedMats[k + len].shader = litShader;
                                        assetsHighMats.Add(code + "_" + i + "_" + k, loadedMats[k + len]);
                                    }
                                }
                            }
                        }

                        //Place new materials
                        meshRenders[i].sharedMaterials = newMats;
                    }

                    // The prefab is cached under its code only the first time; repeated loads
                    // still rewrite the materials but keep the first stored object.
                    if (!loadedAssets.ContainsKey(code))
                    {
                        loadedAssets.Add(code, newItem);
                    }

                }
                // Unload(false) keeps the loaded objects alive while freeing the bundle, so
                // loading the same file again later is possible, whatever its first asset.
                assetBundle.Unload(false);
                DelayTime = .05f;
                return true;
            }
            else
            {
                print("No local files found");
                DelayTime = .35f;
                return false;
            }
        }

        private bool LoadAssetImage(string code)//Load image asset
        {
            // Only checks that the PNG exists; the image itself is not loaded here.
            if (File.Exists(StoreDirectory.LocalAssetBundlesImgPath + code + ".png"))
            {
                print("2D Image asset");

                return true;
            }

            print("No local 2D Image files found ::");
            DelayTime = .35f;
            return false;
        }

        /// <summary>
        /// Reads an image file into a full-size sprite with a centred pivot. It returns null when
        /// the file is missing, which is logged as an error, or when the bytes cannot be decoded,
        /// which is not logged.
        /// </summary>
        public Sprite LoadSprite(string path)
        {
            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                // The 2 by 2 size is only a starting size; LoadImage replaces it with the image's
                // real dimensions.
                Texture2D texture = new Texture2D(2, 2);

                if (texture.LoadImage(data)) // LoadImage automatically resizes the texture
                {
                    return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
                }
            }
            else
            {
                Debug.LogError("Image file not found");
            }

            return null;
        }
    }
}
