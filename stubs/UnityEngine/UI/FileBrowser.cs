// Stand-in for the asset-store SimpleFileBrowser: a small dialog object "FileBrowser" with a path field "FileBrowser_Path" and buttons "FileBrowser_Select" and "FileBrowser_Cancel".
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleFileBrowser
{
    public class FileBrowser : MonoBehaviour
    {
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = new HashSet<string>(extensions, StringComparer.OrdinalIgnoreCase);
            }

            public bool Matches(string path)
            {
                foreach (string extension in extensions)
                    if (path.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }
        }

        static FileBrowser instance;
        static bool showAllFiles = true;
        static Filter[] filters = new Filter[0];

        Text titleText, submitText;
        InputField pathField;
        OnSuccess onSuccess;
        OnCancel onCancel;
        PickMode pickMode;
        bool allowMultiSelection;
        string folder;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            showAllFiles = showAllFilesFilter;
            FileBrowser.filters = filters ?? new Filter[0];
        }

        // Opens the dialog; false if one is already open. The path field starts at initialPath (the working
        // folder if none) plus initialFilename; a relative typed path is taken from that folder.
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            if (instance != null && instance.gameObject.activeSelf) return false;
            if (instance == null) instance = Build();
            FileBrowser fb = instance;
            fb.onSuccess = onSuccess;
            fb.onCancel = onCancel;
            fb.pickMode = pickMode;
            fb.allowMultiSelection = allowMultiSelection;
            fb.folder = string.IsNullOrEmpty(initialPath) ? Directory.GetCurrentDirectory() : initialPath;
            fb.titleText.text = title;
            fb.submitText.text = loadButtonText;
            fb.pathField.text = Path.Combine(fb.folder, initialFilename ?? "");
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

        // Several paths are typed quoted ("a" "b"). The dialog stays open while a path cannot be picked.
        void Submit()
        {
            string typed = pathField.text.Trim();
            var paths = new List<string>();
            string[] parts = typed.Contains("\"") ? typed.Split('"') : new[] { typed };
            for (int i = 0; i < parts.Length; i++)
            {
                if ((parts.Length > 1 && i % 2 == 0) || parts[i].Trim() == "") continue;
                string path = Path.GetFullPath(Path.Combine(folder, parts[i].Trim()));
                if (!CanPick(path)) { Debug.LogWarning("FileBrowser: cannot pick " + path); return; }
                paths.Add(path);
            }
            if (paths.Count == 0 || (paths.Count > 1 && !allowMultiSelection)) return;
            gameObject.SetActive(false);
            if (onSuccess != null) onSuccess(paths.ToArray());
        }

        void Cancel()
        {
            gameObject.SetActive(false);
            if (onCancel != null) onCancel();
        }

        bool CanPick(string path)
        {
            if (Directory.Exists(path)) return pickMode != PickMode.Files;
            if (!File.Exists(path) || pickMode == PickMode.Folders) return false;
            return showAllFiles || filters.Length == 0 || Array.Exists(filters, f => f.Matches(path));
        }
    }
}
