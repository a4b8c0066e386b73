// Stand-in for Unity's player loop: messages, coroutines, destroy, Instantiate, yield instructions and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public virtual bool isDone => done;
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        /// <summary>
        /// Handlers added to completed after Complete has run are never called here, whereas Unity
        /// calls such a late handler at once.
        /// </summary>
        internal void Complete() { done = true; progress = 1; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal int readyFrame;
        internal float resumeAt;
        internal bool done, nested;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This is a fixed constant that code outside this assembly cannot read, whereas Unity's
        /// Time.fixedDeltaTime is a public property that is 0.02 by default and that scripts may
        /// change.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
        internal static int frameCount;
    }

    /// <summary>The stand-in's frame loop: the Player and the tests step it.</summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<MonoBehaviour> deferred;
        static float fixedAccumulator;
        internal static Action pendingSceneLoad;

        /// <summary>Raised after each fixed step's FixedUpdate (physics triggers).</summary>
        public static event Action FixedStepped;
        /// <summary>Raised at the very end of each frame.</summary>
        public static event Action FrameEnded;
        /// <summary>Raised by Reset, so stand-in parts drop their own state.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            deferred = null; pendingSceneLoad = null; fixedAccumulator = 0;
            Resetting?.Invoke();
        }

        internal static void Register(GameObject go) => objects.Add(go);
        public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.isAsset && !g.destroyed).ToArray();
        public static void MarkAsset(GameObject root)
        {
            foreach (GameObject g in root.Descendants(true)) g.isAsset = true;
        }
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return SceneObjects().Where(g => includeInactive || g.activeInHierarchy);
            return SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable run once all of them exist.</summary>
        public static void Build(Action build)
        {
            var outer = deferred;
            deferred = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                var list = deferred;
                deferred = outer;
                foreach (MonoBehaviour b in list) if (Alive(b) && !b.go.isAsset && b.go.activeInHierarchy) Awake(b);
                foreach (MonoBehaviour b in list) if (Alive(b) && !b.go.isAsset && b.go.activeInHierarchy) Enable(b);
            }
        }
        static bool Alive(Object o) => Object.Alive(o);

        // ---------- messages ----------
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }
        internal static object Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        /// <summary>Calls the message on every enabled behaviour of the object that has it.</summary>
        internal static void SendMessageTo(GameObject go, string name, object arg)
        {
            // Disabled behaviours are skipped here, whereas Unity's SendMessage and its collision
            // and trigger messages also reach disabled MonoBehaviours.
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (Alive(b) && b.enabled) Call(b, name, arg);
        }
        static void Awake(MonoBehaviour b) { if (b.awoken) return; b.awoken = true; Call(b, "Awake"); }
        static void Enable(MonoBehaviour b) { if (!b.enabled || b.onEnableCalled || !Alive(b)) return; b.onEnableCalled = true; Call(b, "OnEnable"); }
        static void Disable(MonoBehaviour b) { if (!b.onEnableCalled) return; b.onEnableCalled = false; Call(b, "OnDisable"); }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (c.go.isAsset) return;
            if (deferred != null) { deferred.Add(b); return; }
            if (!c.go.activeInHierarchy) return;
            Awake(b); Enable(b);
        }
        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            var list = go.Descendants(!active).Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            if (active)
            {
                if (deferred != null) { deferred.AddRange(list); return; }
                foreach (MonoBehaviour b in list) if (Alive(b)) { Awake(b); Enable(b); }
            }
            else foreach (MonoBehaviour b in list) { Disable(b); StopCoroutines(b, c => true); }
        }
        internal static void EnabledChanged(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || !b.awoken || !Alive(b) || !b.go.activeInHierarchy) return;
            if (b.enabled) Enable(b); else Disable(b);
        }

        // ---------- destroy ----------
        internal static void Destroy(Object obj)
        {
            if (Alive(obj)) pendingDestroy.Add(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) if (go.activeInHierarchy) Disable(b);
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) { StopCoroutines(b, c => true); if (b.awoken) Call(b, "OnDestroy"); }
                go.transform.parentValue?.children.Remove(go.transform);
                go.destroyed = true;
                foreach (Component c in go.components) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is MonoBehaviour b) { if (c.go.activeInHierarchy) Disable(b); StopCoroutines(b, x => true); if (b.awoken) Call(b, "OnDestroy"); behaviours.Remove(b); }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---------- instantiate ----------
        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.CloneRaw();
                copy.instanceId = new Object().instanceId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>()) RemapFields(c, map);
            Transform rt = root.transform;
            if (pos.HasValue) { rt.SetParent(parent, false); rt.position = pos.Value; rt.rotation = rot.Value; }
            else rt.SetParent(parent, false);
            var added = root.Descendants(true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            behaviours.AddRange(added);
            if (deferred != null) deferred.AddRange(added);
            else
            {
                var live = added.Where(b => b.go.activeInHierarchy).ToList();
                foreach (MonoBehaviour b in live) Awake(b);
                foreach (MonoBehaviour b in live) Enable(b);
            }
            return original is GameObject ? root : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(true) { name = src.name, tag = src.tag, layer = src.layer, activeSelfValue = src.activeSelfValue };
            map[src] = go;
            foreach (Component c in src.components.Where(x => !x.destroyed))
            {
                // As Unity: the engine's own components keep all their state, a script only its serialized fields.
                Component copy = c.GetType().Assembly == typeof(Object).Assembly ? (Component)c.CloneRaw() : Serialized(c);
                copy.instanceId = new Object().instanceId;
                if (copy is Transform t) { t.parentValue = null; t.children = new List<Transform>(); }
                if (copy is MonoBehaviour b) { b.awoken = b.started = b.onEnableCalled = false; }
                go.Attach(copy);
                map[c] = copy;
            }
            objects.Add(go);
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentValue = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
        static Component Serialized(Component src)
        {
            var copy = (Component)Activator.CreateInstance(src.GetType(), true);
            if (src is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
            // Every public or [SerializeField] field is copied by reference, whatever its type,
            // and RemapFields then rebuilds dictionaries, hash sets and delegates. Unity does not
            // serialize dictionary, hash set or plain delegate fields, so its clone keeps their
            // initializer values instead of the original's contents.
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) f.SetValue(copy, f.GetValue(src));
            return copy;
        }
        static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };
        static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string))
                        f.SetValue(target, Remap(f.GetValue(target), map, 0));
        }
        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object to && map.TryGetValue(to, out Object nt)
                        ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case Array a:
                    {
                        var copy = (Array)a.Clone();
                        if (!a.GetType().GetElementType().IsPrimitive) for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                        return copy;
                    }
                case IList l when v.GetType().IsGenericType:
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in l) copy.Add(Remap(e, map, depth + 1));
                        return copy;
                    }
                case IDictionary d when v.GetType().IsGenericType:
                    {
                        var copy = (IDictionary)Activator.CreateInstance(v.GetType());
                        foreach (DictionaryEntry e in d) copy[Remap(e.Key, map, depth + 1)] = Remap(e.Value, map, depth + 1);
                        return copy;
                    }
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(HashSet<>)) return Activator.CreateInstance(vt, v);
            if ((vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) || vt.IsValueType && !vt.IsEnum && HoldsReferences(vt)) && vt.Assembly != typeof(object).Assembly)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string)) f.SetValue(copy, Remap(f.GetValue(copy), map, depth + 1));
                return copy;
            }
            return v;
        }

        static readonly Dictionary<Type, bool> holdsReferences = new Dictionary<Type, bool>();
        /// <summary>A struct whose fields (or their fields) hold references, which a copy must point at the copies.</summary>
        static bool HoldsReferences(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return false;
            if (!t.IsValueType) return true;
            if (holdsReferences.TryGetValue(t, out bool r)) return r;
            holdsReferences[t] = false;
            return holdsReferences[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => HoldsReferences(f.FieldType));
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && !c.done && which(c)).ToArray()) Finish(c, false);
        }
        static void Finish(Coroutine co, bool resumeWaiters)
        {
            co.done = true;
            coroutines.Remove(co);
            if (co.waitingOn is Coroutine inner && !inner.done && inner.nested) Finish(inner, false);
            foreach (Coroutine w in co.waiters.ToArray())
                if (!w.done && resumeWaiters) Advance(w);
        }
        static void Advance(Coroutine co)
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                co.waitingOn = null;
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co, true); return; }
                if (co.done) return;
                if (!more) { Finish(co, true); return; }
                object y = co.routine.Current;
                switch (y)
                {
                    case WaitForSeconds w: co.waitingOn = w; co.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.waitingOn = y; return;
                    case CustomYieldInstruction c: if (!c.keepWaiting) continue; co.waitingOn = c; return;
                    case Coroutine c: if (c.done) continue; co.waitingOn = c; c.waiters.Add(co); return;
                    case IEnumerator e:
                        Coroutine nested = StartCoroutine(co.owner, e);
                        if (nested == null || nested.done) continue;
                        nested.nested = true;
                        co.waitingOn = nested; nested.waiters.Add(co); return;
                    case AsyncOperation op: co.waitingOn = op; return;
                    default: co.waitingOn = null; co.readyFrame = Time.frameCount + 1; return;
                }
            }
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (endOfFrame) return co.waitingOn is WaitForEndOfFrame;
            switch (co.waitingOn)
            {
                case null: return Time.frameCount >= co.readyFrame;
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return false;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Alive(co.owner) || !co.owner.go.activeInHierarchy) { Finish(co, false); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { Debug.LogException(e); Finish(co, true); continue; }
                if (ready) Advance(co);
            }
        }

        // ---------- the frame ----------
        static IEnumerable<MonoBehaviour> Running() => behaviours.Where(b => Alive(b) && b.enabled && b.awoken && !b.go.isAsset && b.go.activeInHierarchy).ToArray();

        /// <summary>One frame of dt seconds: fixed steps, Start, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.time += dt;
            fixedAccumulator += dt;
            Time.deltaTime = dt;
            foreach (MonoBehaviour b in Running())
                if (!b.started && Alive(b) && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
                }
            // No cap applies, so one long dt runs as many FixedUpdates as fit (dt 1 runs about
            // 50), and dt itself is kept. Unity limits both deltaTime and the fixed steps of a
            // frame by Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime switches to the fixed step and Time.time keeps the frame's value,
                // whereas in Unity, Time.time read inside FixedUpdate returns Time.fixedTime.
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Running()) if (b.started && Alive(b)) Call(b, "FixedUpdate");
                FixedStepped?.Invoke();
            }
            Time.deltaTime = dt;
            foreach (MonoBehaviour b in Running()) if (b.started && Alive(b) && b.isActiveAndEnabled) Call(b, "Update");
            RunCoroutines(false);
            foreach (MonoBehaviour b in Running()) if (b.started && Alive(b) && b.isActiveAndEnabled) Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (Object d in pendingDestroy.ToArray()) { pendingDestroy.Remove(d); DestroyNow(d); }
            if (pendingSceneLoad != null) { Action load = pendingSceneLoad; pendingSceneLoad = null; load(); }
            FrameEnded?.Invoke();
        }
    }
}
