// The game engine's stand-in: the frame loop, level loading, script messages and coroutines.
// Engine is what the start (host/) drives; World is the running scene behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the start calls: levels, frames, prefabs, input and a clean world.</summary>
    public static class Engine
    {
        /// <summary>Every line the game printed, in order.</summary>
        public static readonly List<string> log = new List<string>();

        /// <summary>Exceptions that escaped a script; each is printed and the frame goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>The touches of the frames to come, one array a frame; the keys down this frame.</summary>
        public static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int loadedLevel { get { return World.loadedLevel; } }

        public static void RegisterLevel(int index, Action build) { World.levels[index] = build; }

        /// <summary>Loads the level at once: what Application.LoadLevel does at the end of a frame.</summary>
        public static void LoadLevel(int index) { World.LoadNow(index); }

        /// <summary>
        /// Runs one frame of the given length in seconds; what the UI delivers this frame (a press,
        /// a button) runs after the scripts' Update.
        /// </summary>
        public static void Frame(float seconds, Action ui = null) { World.Frame(seconds, ui); }

        /// <summary>A GameObject kept out of the scene: no messages, no physics; its copies are live.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        /// <summary>The live objects of the scene, in the order they were made.</summary>
        public static List<GameObject> SceneObjects()
        {
            return World.gameObjects.FindAll(g => g.inScene);
        }

        public static void Print(string line)
        {
            log.Add(line);
            Console.WriteLine(line);
        }

        private static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();

        /// <summary>Notes the first values of the static fields of the given assemblies, for Reset.</summary>
        public static void KeepStatics(params Assembly[] assemblies)
        {
            foreach (Assembly a in assemblies)
            {
                foreach (Type t in a.GetTypes())
                {
                    if (t.ContainsGenericParameters || t.Namespace == "UnityEngine") continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                    }
                }
            }
        }

        /// <summary>A clean world: nothing in it, time at zero, no input, the noted statics back as they were.</summary>
        public static void Reset()
        {
            World.Clear();
            foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
            log.Clear();
            errors.Clear();
            touchFrames.Clear();
            keysDown.Clear();
            Time.Reset();
            Screen.SetResolution(1920, 1080, true);
            Screen.sleepTimeout = 0;
            Material.made.Clear();
            PlayerPrefs.Reload();
        }
    }

    internal static class World
    {
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator steps;
            internal string name;
            internal float? resumeAt;
            internal int lastFrame;
            internal bool done;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        internal static List<Component> wakeList;
        internal static int suspended;
        internal static int pendingLevel = -1;
        internal static int loadedLevel = -1;
        internal static int frame;
        private static float fixedAccumulator;

        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static void Clear()
        {
            foreach (GameObject go in gameObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            startQueue.Clear();
            Physics.contacts.Clear();
            wakeList = null;
            suspended = 0;
            pendingLevel = -1;
            loadedLevel = -1;
            frame = 0;
            fixedAccumulator = 0;
        }

        /// <summary>A component was added: woken at once in play, after the build while a level builds.</summary>
        internal static void Added(Component c)
        {
            if (suspended > 0 || c.gameObject.rootObject.prefab) return;
            if (wakeList != null) wakeList.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed || !c.gameObject.inScene) return;
            c.awoken = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            Send(mb, "Awake", null);
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
            startQueue.Add(mb);
        }

        /// <summary>An object became active in the hierarchy: its scripts and its children's wake or are enabled.</summary>
        internal static void Activated(GameObject go)
        {
            if (wakeList != null || !go.inScene) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken) Wake(c);
                else if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Send(mb, "OnEnable", null);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a script's method by name, private ones too; false when it has none.</summary>
        internal static bool Send(Component c, string name, object value)
        {
            if (Find(c.GetType(), name) == null) return false;
            Call(c, name, value, false);
            return true;
        }

        internal static object Call(Component c, string name, object value, bool needed)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
            {
                if (needed) throw new MissingMethodException(c.GetType().Name, name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type p = ps[0].ParameterType;
                args = new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Engine.errors.Add(e);
            string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Engine.Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator steps, string name)
        {
            Routine r = new Routine { owner = owner, steps = steps, name = name };
            routines.Add(r);
            Step(r);
            // The returned handle is not tied to the routine, so yielding it from another
            // coroutine does not wait for this routine to end.
            return new Coroutine();
        }

        private static void Step(Routine r)
        {
            r.lastFrame = frame;
            try
            {
                if (!r.steps.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e)
            {
                Report(e);
                r.done = true;
                return;
            }
            WaitForSeconds wait = r.steps.Current as WaitForSeconds;
            // Only WaitForSeconds delays a routine. Any other yielded value resumes it on the next
            // frame, including a nested Coroutine or WaitForFixedUpdate. In Unity, a nested
            // coroutine is waited for until it ends, and WaitForFixedUpdate waits for the fixed
            // step.
            r.resumeAt = wait == null ? (float?)null : Time.time + wait.seconds;
        }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.inScene;
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.started && Live(mb)) Send(mb, message, null);
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in startQueue.ToArray())
            {
                if (mb.destroyed) { startQueue.Remove(mb); continue; }
                if (!Live(mb)) continue;
                startQueue.Remove(mb);
                mb.started = true;
                Send(mb, "Start", null);
            }
        }

        private static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done || r.lastFrame == frame) continue;
                // A routine stops only when its owner is destroyed. Deactivating the owner's
                // GameObject leaves it running, unlike Unity, where deactivating the GameObject
                // stops its coroutines.
                if (r.owner.destroyed) { r.done = true; continue; }
                if (r.resumeAt == null || Time.time >= r.resumeAt.Value) Step(r);
            }
            routines.RemoveAll(r => r.done);
        }

        /// <summary>
        /// One frame: the fixed steps that fit (FixedUpdate, then physics), Start where due, Update,
        /// the UI's events, coroutines, LateUpdate, then the frame's destroys and a pending level load.
        /// </summary>
        internal static void Frame(float seconds, Action ui)
        {
            frame++;
            Time.realtime += seconds;
            Input.NextFrame();
            fixedAccumulator += seconds * Time.timeScale;
            // Every fixed step that fits in the frame runs, with no cap on how many a long frame
            // can hold. Unity caps them with its maximum allowed timestep.
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            if (Time.timeScale <= 0) fixedAccumulator = 0;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            Broadcast("Update");
            if (ui != null) ui();
            RunRoutines();
            Broadcast("LateUpdate");
            FlushDestroys();
            if (pendingLevel >= 0) LoadNow(pendingLevel);
        }

        internal static void FlushDestroys()
        {
            Object[] list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in list) DestroyNow(o);
            Compact();
        }

        private static void Compact()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                // Destroyed scripts get no OnDisable or OnDestroy message, unlike Unity, which
                // sends both to the scripts that are being destroyed.
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                go.transform.SetParentLocal(null);
            }
            else
            {
                o.destroyed = true;
                Component c = o as Component;
                if (c != null) c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Every object not kept by DontDestroyOnLoad goes, then the level's builder runs and its objects wake.</summary>
        internal static void LoadNow(int index)
        {
            pendingLevel = -1;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            }
            Compact();
            wakeList = new List<Component>();
            try
            {
                levels[index]();
            }
            finally
            {
                List<Component> built = wakeList;
                wakeList = null;
                loadedLevel = index;
                foreach (Component c in built) if (c.gameObject.activeInHierarchy) Wake(c);
            }
        }

        /// <summary>
        /// Copies a GameObject with its children and components; fields that point into the
        /// original's hierarchy point into the copy's. The copy wakes at once.
        /// </summary>
        internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            suspended++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                }
            }
            finally
            {
                suspended--;
            }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (wakeList != null) CollectWake(copy);
            else if (copy.activeInHierarchy) Activated(copy);
            return copy;
        }

        private static void CollectWake(GameObject go)
        {
            wakeList.AddRange(go.components);
            foreach (Transform child in go.transform) CollectWake(child.gameObject);
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, selfActive = source.selfActive };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
            {
                if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentLocal(copy.transform);
            }
            return copy;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if ((object)uo != null) return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsClass && type.IsSerializable && type != typeof(string))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
