// Stand-in for UnityEngine.SceneManagement: scenes are built in code by the Player, which registers them by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;

        /// <summary>Stand-in: the Player registers each scene by name with the code that builds it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, build));
        }
        public static Scene GetActiveScene() => active;

        static int IndexOf(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            // An unregistered name throws here, unlike Unity, which logs an error and loads
            // nothing.
            if (i < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }
        /// <summary>Unloads the scene's root objects (not those kept by DontDestroyOnLoad) and builds the named one now.</summary>
        public static void LoadSceneNow(string name)
        {
            int i = IndexOf(name);
            foreach (GameObject g in Engine.SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroy).ToArray()) Engine.DestroyNow(g);
            active = new Scene { name = name };
            Engine.Build(scenes[i].build);
        }
        public static void LoadScene(string sceneName) { IndexOf(sceneName); Engine.pendingSceneLoad = () => LoadSceneNow(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            IndexOf(sceneName);
            var op = new AsyncOperation();
            var host = new GameObject("SceneLoader").AddComponent<SceneLoader>();
            Object.DontDestroyOnLoad(host.gameObject);
            host.StartCoroutine(host.Load(op, sceneName));
            return op;
        }

        sealed class SceneLoader : MonoBehaviour
        {
            internal IEnumerator Load(AsyncOperation op, string sceneName)
            {
                for (int i = 1; i <= 9; i++) { op.progress = i / 10f; yield return null; }
                while (!op.allowSceneActivation) yield return null;
                Engine.pendingSceneLoad = () => { LoadSceneNow(sceneName); op.Complete(); Destroy(gameObject); };
            }
        }
    }
}
