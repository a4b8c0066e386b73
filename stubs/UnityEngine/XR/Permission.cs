// Stand-in for UnityEngine.Android.Permission: grants kept in memory; on Android a request opens a small dialog ("PermissionDialog") the Player's `click` answers.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.Android
{
    /// <summary>
    /// Off Android every permission counts as granted and requests do nothing. On Android nothing is
    /// granted at first; requests queue in one dialog showing the permission asked for (its text
    /// "Permission_Text", buttons "Permission_Allow" and "Permission_Deny"). While it is open the
    /// app has lost focus: every behaviour gets OnApplicationFocus(false) when it opens and
    /// OnApplicationFocus(true) once the last request is answered.
    /// </summary>
    public struct Permission
    {
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";

        private static readonly HashSet<string> granted = new HashSet<string>();
        static Permission() { Engine.Resetting += granted.Clear; }
        private static readonly List<string> pending = new List<string>();
        private static GameObject dialog;
        private static Text label;

        public static bool HasUserAuthorizedPermission(string permission) =>
            Application.platform != RuntimePlatform.Android || granted.Contains(permission);

        public static void RequestUserPermission(string permission)
        {
            if (HasUserAuthorizedPermission(permission)) return;
            if (dialog == null) pending.Clear(); // no dialog left (engine reset): nothing is open
            if (pending.Contains(permission)) return;
            pending.Add(permission);
            if (pending.Count > 1) return;
            dialog = new GameObject("PermissionDialog");
            Object.DontDestroyOnLoad(dialog);
            label = AddChild("Permission_Text").AddComponent<Text>();
            label.text = pending[0];
            AddChild("Permission_Allow").AddComponent<Button>().onClick.AddListener(() => Answer(true));
            AddChild("Permission_Deny").AddComponent<Button>().onClick.AddListener(() => Answer(false));
            SendFocus(false);
        }

        private static GameObject AddChild(string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(dialog.transform, false);
            return child;
        }

        private static void Answer(bool allow)
        {
            if (pending.Count == 0) return;
            if (allow) granted.Add(pending[0]);
            pending.RemoveAt(0);
            if (pending.Count > 0) { label.text = pending[0]; return; }
            Object.Destroy(dialog);
            dialog = null;
            SendFocus(true);
        }

        private static void SendFocus(bool hasFocus)
        {
            foreach (GameObject go in new List<GameObject>(Engine.SceneObjects()))
                if (go != null && go.activeInHierarchy) Engine.SendMessageTo(go, "OnApplicationFocus", hasFocus);
        }
    }
}
