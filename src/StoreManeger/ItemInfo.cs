using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace StoreManeger
{
    /// <summary>
    /// A catalogue entry (fetch_items.php), with the item's thumb and model once loaded. type "0"
    /// is a 3D model, "11" a 2D image.
    /// </summary>
    [Serializable]
    public class ItemInfo
    {
        public string code;
        public string nam;
        public string brand;
        public string weight;
        public string w;
        public string h;
        public string d;
        public string type;
        public string desc;
        public string note;

        private Texture2D thump;
        private GameObject model;
        private bool thumpRequested;

        /// <summary>
        /// Loads the thumb from disk. A missing one is fetched from the server once and saved where
        /// the next call finds it.
        /// </summary>
        public void LoadThumpTexture()
        {
            string thumpPath = StoreDirectory.LocalAssetItemsThumpPath + code + ".png";
            if (File.Exists(thumpPath))
            {
                thump = new Texture2D(2, 2);
                thump.LoadImage(File.ReadAllBytes(thumpPath));
                return;
            }
            if (thumpRequested)
                return;
            thumpRequested = true;
            UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.WebAssetItemsThumpPath + code + ".png");
            www.SendWebRequest().completed += operation =>
            {
                if (www.result == UnityWebRequest.Result.Success)
                    File.WriteAllBytes(thumpPath, www.downloadHandler.data);
                else
                    Debug.LogWarning("No thumb for item (" + code + "): " + www.error);
                www.Dispose();
            };
        }

        /// <summary>
        /// The loaded thumb, or a blank texture while there is none.
        /// </summary>
        public Texture2D GetThump()
        {
            if (thump == null)
                thump = new Texture2D(2, 2);
            return thump;
        }

        public GameObject GetModel()
        {
            return model;
        }

        public void SetModel(GameObject newModel)
        {
            model = newModel;
        }
    }
}
