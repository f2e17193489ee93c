// Stands in for the Unity player itself, and is the host's side of the engine stand-in (not a Unity
// type): the frame loop, the lifecycle messages, messages found by name, coroutines and Invoke,
// scene loading, the Resources registry, the GUI input the host queues, and box-collider triggers.
//
// A frame (Step): posted actions, BeforeUpdate, Start of new scripts, trigger enter/exit, Update,
// coroutines and Invoke, LateUpdate, OnGUI (once, as a Repaint), then due Destroys and a pending
// level load. Inside a frame, AddComponent/SetActive/enabled run Awake/OnEnable/OnDisable at once;
// objects made outside a frame (a scene build, host or test set-up) get them at the next frame or
// at the end of LoadScene, so every Awake and OnEnable of a scene runs before any Start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal float next, rate; }
        class Routine { internal MonoBehaviour owner; internal IEnumerator it; internal float wake; internal int frame; }

        internal static readonly List<GameObject> all = new List<GameObject>();   // live objects, in creation order
        internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int pendingLevel = -1;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<string> clicks = new List<string>();
        static readonly List<KeyValuePair<string, string>> typed = new List<KeyValuePair<string, string>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last = -1;
        static int depth, building, frame;
        static volatile bool quit;
        static bool running;

        // Raised every frame on the main thread, after posted actions, before Update.
        public static event Action BeforeUpdate;

        // Thread-safe: runs action on the main thread at the start of the next frame.
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        // build() creates the scene's GameObjects; Application.LoadLevel(index) uses it.
        public static void RegisterScene(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }

        // Resources.Load(path) returns asset. A GameObject registered here is a prefab: it leaves the scene.
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            var g = asset as GameObject;
            if (g != null) Prefab(g);
        }
        static void Prefab(GameObject g) { g.asset = true; all.Remove(g); foreach (Transform t in g.transform.children) Prefab(t.go); }

        // The GUI.Button (or GUILayout.Button) next drawn with this label, while GUI.enabled, returns true once
        // (a line of input holds no line break: a label's line breaks are clicked as spaces).
        public static void Click(string label) { lock (clicks) clicks.Add(label); }
        // The GUI.TextField/PasswordField next drawn under this name (GUI.SetNextControlName) returns text once.
        public static void Type(string controlName, string text) { lock (typed) typed.Add(new KeyValuePair<string, string>(controlName, text)); }

        internal static bool TakeClick(string label)
        {
            lock (clicks) return GUI.enabled && label != null && (clicks.Remove(label) || clicks.Remove(label.Replace("\n", " ")));
        }
        internal static string TakeText(string name, string text)
        {
            lock (typed)
            {
                int i = typed.FindIndex(t => t.Key == name);
                if (i < 0 || !GUI.enabled) return text;
                text = typed[i].Value;
                typed.RemoveAt(i);
                GUI.focus = name;
                return text;
            }
        }

        // The host's first scene, loaded as Application.LoadLevel does (no OnLevelWasLoaded for the first).
        public static void LoadScene(int index) { Load(index); }

        static void Load(int index)
        {
            KeyValuePair<string, Action> scene;
            if (!scenes.TryGetValue(index, out scene)) { Debug.LogError("Level " + index + " couldn't be loaded"); return; }
            bool first = Application.loadedLevel < 0;
            foreach (GameObject g in all.ToArray())
                if (g.transform.parent == null && !g.ddol) DestroyNow(g);
            Application.loadedLevel = index;
            Application.loadedLevelName = scene.Key;
            building++;
            try { scene.Value(); } finally { building--; }
            SyncAll();
            if (!first) ForEachOn(mb => Call(mb, "OnLevelWasLoaded", index));
        }

        public static void Step()
        {
            depth++;
            try
            {
                double now = clock.Elapsed.TotalSeconds;
                Time.deltaTime = last < 0 ? 0 : (float)(now - last);
                Time.time += Time.deltaTime;
                last = now;
                frame++;
                SyncAll();
                Action[] actions;
                lock (posted) { actions = posted.ToArray(); posted.Clear(); }
                foreach (Action a in actions) Try(a);
                if (BeforeUpdate != null) foreach (Action a in BeforeUpdate.GetInvocationList()) Try(a);
                ForEachOn(mb => { if (!mb.started) { mb.started = true; Call(mb, "Start"); } });
                Triggers();
                ForEachOn(mb => { if (mb.started) Call(mb, "Update"); });
                Resume();
                ForEachOn(mb => { if (mb.started) Call(mb, "LateUpdate"); });
                GUI.Frame();
                ForEachOn(mb => { if (mb.started) { GUI.Begin(); Call(mb, "OnGUI"); } });
                List<KeyValuePair<Object, float>> due = destroys.FindAll(d => d.Value <= Time.time);
                destroys.RemoveAll(d => d.Value <= Time.time);
                foreach (var d in due) DestroyNow(d.Key);
                if (pendingLevel >= 0) { int level = pendingLevel; pendingLevel = -1; Load(level); }
            }
            finally { depth--; }
        }

        // Runs frames, about 60 a second, until Quit().
        public static void Run()
        {
            running = true;
            try
            {
                while (!quit)
                {
                    double start = clock.Elapsed.TotalMilliseconds;
                    Step();
                    int rest = (int)(1000.0 / 60 - (clock.Elapsed.TotalMilliseconds - start));
                    if (rest > 0) Thread.Sleep(rest);
                }
                ForEachOn(mb => Call(mb, "OnApplicationQuit"));
            }
            finally { running = false; quit = false; }
        }

        // OnApplicationQuit to every object, then Run returns.
        public static void Quit()
        {
            if (running) { quit = true; return; }
            ForEachOn(mb => Call(mb, "OnApplicationQuit"));
        }

        // Destroys every object (DontDestroyOnLoad ones too) and forgets queued work, for a fresh start.
        public static void Reset()
        {
            foreach (GameObject g in all.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            all.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); touching.Clear();
            lock (posted) posted.Clear();
            lock (clicks) clicks.Clear();
            lock (typed) typed.Clear();
            pendingLevel = Application.loadedLevel = -1;
            Application.loadedLevelName = "";
        }

        // Calls the method of that name on target as the engine calls messages; true if there was one.
        public static bool SendTo(object target, string method, params object[] args) { return Call(target, method, args ?? new object[0]); }

        // ---- lifecycle ----

        static void ForEachOn(Action<MonoBehaviour> f)
        {
            depth++;
            try
            {
                foreach (GameObject g in all.ToArray())
                    if (!g.destroyed && g.activeInHierarchy)
                        foreach (Component c in g.comps.ToArray())
                        {
                            var mb = c as MonoBehaviour;
                            if (mb != null && mb.on && !mb.destroyed) f(mb);
                        }
            }
            finally { depth--; }
        }

        static void SyncAll()
        {
            depth++;
            try { foreach (GameObject g in all.ToArray()) Sync(g, false); } finally { depth--; }
        }

        // Brings the scripts of g (and below) to its state: Awake once when first active, OnEnable/OnDisable.
        static void Sync(GameObject g, bool deep)
        {
            if (g.destroyed || g.asset) return;
            foreach (Component c in g.comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (!mb.awoken && g.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake"); }
                bool on = !mb.destroyed && mb.enabled && g.activeInHierarchy;
                if (on == mb.on) continue;
                mb.on = on;
                if (!on && !g.activeInHierarchy) routines.RemoveAll(r => r.owner == mb);
                Call(mb, on ? "OnEnable" : "OnDisable");
            }
            if (deep) foreach (Transform t in g.transform.children.ToArray()) Sync(t.go, true);
        }

        internal static void Changed(GameObject g) { if (depth > 0 && building == 0) Sync(g, true); }

        internal static Component Add(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = g;
            if (c is MonoBehaviour) Fill(c, 0);
            g.comps.Add(c);
            Changed(g);
            return c;
        }

        internal static void DestroyNow(Object o)
        {
            if (!o || o is Transform) return;
            var g = o as GameObject;
            var c = o as Component;
            if (g != null)
            {
                foreach (Transform t in g.transform.children.ToArray()) DestroyNow(t.go);
                foreach (Component k in g.comps.ToArray()) DestroyNow(k);
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                all.Remove(g);
                g.transform.destroyed = true;
            }
            else if (c != null)
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    routines.RemoveAll(r => r.owner == mb);
                    invokes.RemoveAll(i => i.owner == mb);
                    if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.comps.Remove(c);
            }
            o.destroyed = true;
        }

        // ---- serialised fields ----

        // What the editor leaves in public fields of serialisable types: "" for strings, empty arrays and
        // lists, constructed [Serializable] classes (to Unity's depth of 7).
        static void Fill(object o, int level)
        {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (Custom(t) && level < 7)
                    try { v = Activator.CreateInstance(t); Fill(v, level + 1); } catch (Exception) { v = null; }
                if (v != null) f.SetValue(o, v);
            }
        }

        static bool Custom(Type t)
        {
            return t.IsClass && t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.GetConstructor(System.Type.EmptyTypes) != null;
        }

        // Instantiate: clones the hierarchy and its components' public fields; references to objects of
        // the cloned hierarchy point to their clones, serialisable classes and lists are copied.
        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            var comp = original as Component;
            GameObject src = comp != null ? comp.go : (GameObject)original;
            var map = new Dictionary<object, object>();
            GameObject dst;
            building++;
            try
            {
                dst = CloneTree(src, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map, 0);
            }
            finally { building--; }
            dst.name = src.name + "(Clone)";
            dst.transform.position = position;
            dst.transform.rotation = rotation;
            Changed(dst);
            return comp != null ? (Object)map[comp] : dst;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType());
                d.go = g;
                var b = c as Behaviour;
                if (b != null) ((Behaviour)d).en = b.en;
                g.comps.Add(d);
                map[c] = d;
            }
            foreach (Transform t in src.transform.children)
            {
                Transform child = CloneTree(t.go, map).transform;
                child._parent = g.transform;
                g.transform.children.Add(child);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int level)
        {
            foreach (FieldInfo f in src.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || Custom(t)
                    || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(dst, Copy(f.GetValue(src), map, level));
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int level)
        {
            object m;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, level), i);
                return n;
            }
            var l = v as IList;
            if (l != null)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) n.Add(Copy(e, map, level));
                return n;
            }
            if (!Custom(v.GetType()) || level >= 7) return v;
            object c = Activator.CreateInstance(v.GetType());
            CopyFields(v, c, map, level + 1);
            return c;
        }

        // ---- messages ----

        // To every script of an active object, disabled ones too.
        internal static void Message(GameObject g, string name, object[] args, SendMessageOptions options)
        {
            bool any = false;
            if (g.activeInHierarchy)
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, args);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Methods of that name declared by the most-derived class that declares one, any accessibility.
        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && found.Length == 0; t = t.BaseType)
                found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                                      m => m.Name == name && !m.IsGenericMethodDefinition);
            return byName[name] = found;
        }

        // Picks the overload taking the most leading arguments it can accept (none at all fits any call),
        // calls it, and runs a returned IEnumerator as a coroutine. Exceptions are logged, as Unity does.
        static bool Call(object target, string name, params object[] args)
        {
            MethodInfo best = null;
            int n = -1;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length <= n || ps.Length > args.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (fits) { best = m; n = ps.Length; }
            }
            if (best == null) return false;
            var used = new object[n];
            Array.Copy(args, used, n);
            try
            {
                var it = best.Invoke(target, used) as IEnumerator;
                if (it != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, it);
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            return true;
        }

        static void Try(Action a) { try { a(); } catch (Exception e) { Log(e); } }
        static void Log(Exception e) { Console.Error.WriteLine(e); }

        // ---- coroutines and Invoke ----

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            var r = new Routine { owner = owner, it = it };
            routines.Add(r);
            Advance(r);
        }

        // One step; WaitForSeconds waits that long, anything else (null, numbers, bool, IAsyncResult, a
        // finished WWW) resumes next frame.
        static void Advance(Routine r)
        {
            r.frame = frame;
            bool more;
            try { more = r.it.MoveNext(); } catch (Exception e) { Log(e); more = false; }
            if (!more) { routines.Remove(r); return; }
            var w = r.it.Current as WaitForSeconds;
            r.wake = w != null ? Time.time + w.seconds : 0;
        }

        static void Resume()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner) routines.Remove(r);
                else if (r.frame != frame && Time.time >= r.wake && routines.Contains(r)) Advance(r);
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (!i.owner) { invokes.Remove(i); continue; }
                if (Time.time < i.next || !i.owner.gameObject.activeInHierarchy || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.next += i.rate; else invokes.Remove(i);
                Call(i.owner, i.method);
            }
        }

        // ---- box-collider physics ----

        internal static List<Collider> Colliders()
        {
            var l = new List<Collider>();
            foreach (GameObject g in all)
                if (g.activeInHierarchy)
                    foreach (Component c in g.comps)
                    {
                        var k = c as Collider;
                        if (k != null && k.enabled) l.Add(k);
                    }
            return l;
        }

        // OnTriggerEnter/OnTriggerExit(other) to both objects when a trigger box starts or stops overlapping another box.
        static void Triggers()
        {
            List<Collider> cols = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                    if ((cols[i].isTrigger || cols[j].isTrigger) && cols[i].go != cols[j].go && cols[i].bounds.Intersects(cols[j].bounds))
                        now.Add((cols[i], cols[j]));
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach (var p in now) if (!before.Contains(p)) Touch(p, "OnTriggerEnter");
            foreach (var p in before) if (!now.Contains(p) && p.Item1 && p.Item2) Touch(p, "OnTriggerExit");
        }

        static void Touch((Collider, Collider) p, string message)
        {
            Message(p.Item1.go, message, new object[] { p.Item2 }, SendMessageOptions.DontRequireReceiver);
            Message(p.Item2.go, message, new object[] { p.Item1 }, SendMessageOptions.DontRequireReceiver);
        }
    }
}
