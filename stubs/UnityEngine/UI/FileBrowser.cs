// Stand-in for the asset-store SimpleFileBrowser: a small dialog object "FileBrowser" with a path field "FileBrowser_Path" and buttons "FileBrowser_Select" and "FileBrowser_Cancel".
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleFileBrowser
{
    /// <summary>Picks one existing file matching the filters, typed into the path field (relative to the working folder).</summary>
    public class FileBrowser : MonoBehaviour
    {
        public enum PickMode { Files = 0 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            readonly string[] extensions;

            public Filter(string name, params string[] extensions) { this.extensions = extensions; }

            internal bool Matches(string path) => Array.Exists(extensions, e => path.EndsWith(e, StringComparison.OrdinalIgnoreCase));
        }

        static FileBrowser instance;
        static Filter[] filters = new Filter[0];

        Text titleText, submitText;
        InputField pathField;
        OnSuccess onSuccess;
        OnCancel onCancel;

        /// <summary>The game always passes false (its filter only).</summary>
        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters) => FileBrowser.filters = filters;

        // Opens the dialog; false if one is already open. The game picks single files with no initial path or name,
        // so the path field starts at the working folder.
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection,
            string initialPath, string initialFilename, string title, string loadButtonText)
        {
            if (instance != null && instance.gameObject.activeSelf) return false;
            if (instance == null) instance = Build();
            FileBrowser fb = instance;
            fb.onSuccess = onSuccess;
            fb.onCancel = onCancel;
            fb.titleText.text = title;
            fb.submitText.text = loadButtonText;
            fb.pathField.text = Directory.GetCurrentDirectory();
            fb.gameObject.SetActive(true);
            return true;
        }

        static FileBrowser Build()
        {
            var root = new GameObject("FileBrowser");
            DontDestroyOnLoad(root);
            FileBrowser fb = root.AddComponent<FileBrowser>();
            fb.titleText = Child(root, "FileBrowser_Title").AddComponent<Text>();
            fb.pathField = Child(root, "FileBrowser_Path").AddComponent<InputField>();
            Button select = Child(root, "FileBrowser_Select").AddComponent<Button>();
            fb.submitText = Child(select.gameObject, "Text").AddComponent<Text>();
            select.onClick.AddListener(fb.Submit);
            Button cancel = Child(root, "FileBrowser_Cancel").AddComponent<Button>();
            Child(cancel.gameObject, "Text").AddComponent<Text>().text = "Cancel";
            cancel.onClick.AddListener(fb.Cancel);
            return fb;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // The dialog stays open while the path is not an existing file matching a filter.
        void Submit()
        {
            string path = Path.GetFullPath(pathField.text.Trim());
            if (!File.Exists(path) || !Array.Exists(filters, f => f.Matches(path))) { Debug.LogWarning("FileBrowser: cannot pick " + path); return; }
            gameObject.SetActive(false);
            if (onSuccess != null) onSuccess(new[] { path });
        }

        void Cancel()
        {
            gameObject.SetActive(false);
            if (onCancel != null) onCancel();
        }
    }
}
