using System.IO;
using UnityEngine;

namespace StoreManeger
{
    /// <summary>
    /// Server addresses and local folders for the store's data and assets. Local folders are
    /// created the first time they are asked for.
    /// </summary>
    public static class StoreDirectory
    {
        public static string WebAssetsPath = "https://app-server.example/res/";
        public static string PhpPath = WebAssetsPath + "PHPScripts/";
        public static string WebAssetBundlesImgPath = WebAssetsPath + "images/";
        public static string WebAssetItemsThumpPath = WebAssetsPath + "thumbs/";
        public static string webAvatarPath = WebAssetsPath + "characters/";
        public static string defaultAvatar = "Avatar_Default";
        public static string itemsJsonFileName = "StoreItems";

        // Bundles are built per OS, the same folders ItemsEditor uploads to.
        public static string WebAssetBundlesPath => WebAssetsPath + "assetbundles/" + (Application.platform == RuntimePlatform.Android ? "android" : Application.platform == RuntimePlatform.WebGLPlayer ? "webgl" : "win") + "/";

        public static string LocalAssetsPath => Folder(Application.persistentDataPath + "/Assets/");
        public static string LocalAssetItemsThumpPath => Folder(LocalAssetsPath + "Thumbs/");
        public static string LocalAssetBundlesPath => Folder(LocalAssetsPath + "Bundles/");
        public static string LocalAssetBundlesImgPath => Folder(LocalAssetsPath + "Images/");
        public static string AvatarPath => Folder(Application.persistentDataPath + "/Avatars/");

        static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
