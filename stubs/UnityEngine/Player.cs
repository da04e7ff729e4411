// Stands in for Unity's player loop: the host API (scene table, frames, input) and the life cycle of scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Player
    {
        internal class Call { public MonoBehaviour owner; public string name; public double due; public float rate; }
        const double Eps = 1e-4;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<Animator> ticking = new List<Animator>();
        static readonly List<(Object o, double at)> doomed = new List<(Object, double)>();
        static string pendingScene;
        static readonly List<Component> unfilled = new List<Component>();
        static bool inFrame, loading, building, deferFill;
        static int tick;
        internal static int frame;
        internal static double time, unscaledTime;
        internal static float delta, unscaledDelta;

        // Set by Application.Quit.
        public static bool HasQuit { get; private set; }
        // The name of the scene last loaded.
        public static string Scene { get; private set; }
        // Exceptions thrown by scripts during the life cycle (logged and skipped, as Unity does).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // A fresh process: every object gone, clocks, input and the scripts' static fields back to their start, prefs re-read.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); ticking.Clear(); doomed.Clear(); Exceptions.Clear();
            pendingScene = null; inFrame = loading = building = HasQuit = false; Scene = null;
            frame = tick = 0; time = unscaledTime = 0; delta = unscaledDelta = 0;
            Time.timeScale = 1;
            Input.Clear();
            Resources.Clear();
            Social.Active = new Local();
            EventSystem.current = null;
            ResetStatics();
            PlayerPrefs.Load();
        }

        // Names a scene and the code that builds its root objects (run by LoadScene). After it, the object fields it left
        // null on placeholders are wired, then the scripts wake in the order it added them.
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // What Application.LoadLevel does: at the end of the current frame, or at once between frames.
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not in the scene table."); return; }
            if (inFrame || loading) { pendingScene = name; return; }
            loading = true;
            try
            {
                foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null && !go.kept) Kill(go);
                Purge();
                Scene = name;
                int first = objects.Count;
                building = deferFill = true;
                build();
                deferFill = false;
                foreach (Component c in unfilled.ToArray()) if (!c.destroyed) Serial.Fill(c);
                building = false;
                foreach (GameObject go in objects.Skip(first).ToArray()) if (go.transform.parent == null) Refresh(go);
            }
            finally { loading = building = deferFill = false; unfilled.Clear(); }
            if (pendingScene != null && !inFrame) { string next = pendingScene; pendingScene = null; LoadScene(next); }
        }

        // Runs frames of a fixed 1/30 s each.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        // Holds a key down for the next frame.
        public static void PressKey(KeyCode key) => Input.nextKeys.Add(key);

        // Presses a mouse button for the next frame (released the frame after).
        public static void PressMouse(int button) => Input.nextMouse |= 1 << button;

        // Fingers on the screen for the next frame (their phases and positions as the host reports them).
        public static void Touch(params Touch[] touches) => Input.nextTouches = touches;

        // A scene object standing for one from a scene file: its scripts' object fields get placeholder children.
        public static GameObject Placeholder(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, true, parent != null && parent.go.asset) { placeholder = true };
            go.transform.Attach(parent);
            Refresh(go);
            return go;
        }

        // Wires a placeholder script's null object fields now (LoadScene does it after the build for the rest).
        public static void Fill(Component component)
        {
            bool defer = deferFill;
            deferFill = false;
            try { Serial.Fill(component); } finally { deferFill = defer; }
        }

        // The clip event of an animator state: when the state's clip ends, target gets SendMessage(message).
        public static void AnimationEnd(Animator animator, string state, GameObject target, string message) => animator.ends[state] = (target, message);

        static void Frame()
        {
            inFrame = true;
            frame++;
            Input.Next();
            unscaledDelta = 1f / 30;
            delta = unscaledDelta * Time.timeScale;
            time += delta;
            unscaledTime += unscaledDelta;
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !b.enabled || !b.go.live || b.destroyed) continue;
                b.started = true;
                if (Invoke(b, "Start") is IEnumerator e) StartCoroutine(b, e, null);
            }
            // Only Update and LateUpdate are sent each frame in this stub; Unity also sends
            // FixedUpdate and OnGUI, which are never called here.
            Each("Update");
            foreach (Call c in invokes.ToArray())
            {
                if (!invokes.Contains(c)) continue;
                if (c.owner.destroyed) { invokes.Remove(c); continue; }
                if (time + Eps < c.due) continue;
                if (c.rate < 0) invokes.Remove(c); else c.due += c.rate;
                MethodInfo m = Method(c.owner.GetType(), c.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + c.owner.GetType().Name + "." + c.name + " couldn't be called.");
                else Invoke(c.owner, m, null);
            }
            RunRoutines(false);
            foreach (Animator a in ticking.ToArray()) a.Tick();
            Each("LateUpdate");
            RunRoutines(true);
            routines.RemoveAll(r => r.done);
            List<(Object o, double at)> due = doomed.FindAll(d => d.at <= time + Eps);
            doomed.RemoveAll(d => d.at <= time + Eps);
            foreach ((Object o, double at) d in due) Kill(d.o);
            Purge();
            inFrame = false;
            if (pendingScene != null) { string next = pendingScene; pendingScene = null; LoadScene(next); }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.enabled && b.go.live && !b.destroyed) Invoke(b, message);
        }

        internal static MethodInfo Method(Type type, string name, int args)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters);
                return methods[(type, name, args)] = found;
            }
        }

        internal static object Invoke(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name, 0);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // Calls Awake/OnEnable or OnDisable as an object's tree becomes active or inactive in the scene.
        internal static void Refresh(GameObject go)
        {
            if (building || go.asset || go.destroyed) return;
            bool now = go.InTree;
            if (now == go.live) return;
            go.live = now;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (go.live != now) return;
                if (now)
                {
                    if (!b.awoken) { b.awoken = true; Invoke(b, "Awake"); }
                    if (b.enabled && go.live && !b.destroyed) Invoke(b, "OnEnable");
                }
                else
                {
                    if (b.enabled && b.awoken) Invoke(b, "OnDisable");
                    routines.ForEach(r => { if (r.owner == b) r.done = true; });
                }
            }
            foreach (Transform ch in go.transform.children.ToArray()) Refresh(ch.go);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.go == null || !b.go.live || !b.awoken || building) return;
            Invoke(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static Component Add(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(go.transform) ? go.transform : null;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.type) == null) Add(go, r.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !go.asset) behaviours.Add(b);
            if (go.placeholder && deferFill) unfilled.Add(c);
            else if (go.placeholder) Serial.Fill(c);
            if (b != null && go.live && !building)
            {
                b.awoken = true;
                Invoke(b, "Awake");
                if (b.enabled && go.live && !b.destroyed) Invoke(b, "OnEnable");
            }
            return c;
        }

        internal static void Destroy(Object o, float t)
        {
            if (o == null) return;
            if ((o as GameObject ?? (o as Component)?.go)?.asset == true) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            doomed.Add((o, time + t));
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go) { go.transform.Attach(null); KillTree(go); }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c) { KillScript(c, c.go.live); c.go.components.Remove(c); c.destroyed = true; }
            else o.destroyed = true;
        }

        static void KillTree(GameObject go)
        {
            bool wasLive = go.live;
            go.live = false;
            foreach (Component c in go.components.ToArray()) KillScript(c, wasLive);
            foreach (Transform ch in go.transform.children.ToArray()) KillTree(ch.go);
            go.components.ForEach(c => c.destroyed = true);
            go.destroyed = true;
        }

        static void Purge()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void KillScript(Component c, bool wasLive)
        {
            if (!(c is MonoBehaviour b)) return;
            if (wasLive && b.enabled && b.awoken) Invoke(b, "OnDisable");
            if (b.awoken) Invoke(b, "OnDestroy");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!owner.go.live) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return null; }
            Coroutine c = new Coroutine { owner = owner, routine = e, name = name };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.go.live) { c.done = true; return; }
                try
                {
                    if (!c.routine.MoveNext()) { Finish(c); return; }
                }
                catch (Exception e) { Report(e); Finish(c); return; }
                object y = c.routine.Current;
                c.wait = y;
                c.frame = frame;
                c.tick = tick;
                if (y is WaitForSeconds w) c.due = time + w.seconds;
                if (y is IEnumerator nested)
                {
                    Coroutine child = StartCoroutine(c.owner, nested, null);
                    c.wait = child;
                    if (child != null && !child.done) return;
                }
                else return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine r in routines.ToArray()) if (!r.done && r.wait == c) Advance(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            int pass = ++tick;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.tick >= pass) continue;
                if (c.owner.destroyed || !c.owner.go.live) { c.done = true; continue; }
                object y = c.wait;
                bool ready = endOfFrame ? y is WaitForEndOfFrame
                    : !(y is WaitForEndOfFrame) && c.frame < frame && (y is WaitForSeconds ? time + Eps >= c.due : !(y is Coroutine w) || w.done);
                if (ready) Advance(c);
            }
        }

        internal static void Quit()
        {
            if (HasQuit) return;
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.go.live && !b.destroyed) Invoke(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }

        static readonly HashSet<string> engineSpaces = new HashSet<string> { "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems", "UnityEngine.Events", "UnityEngine.Audio", "UnityEngine.SocialPlatforms" };
        internal static bool IsEngine(Type t) => t.Assembly == typeof(Player).Assembly && t.Namespace != null && engineSpaces.Contains(t.Namespace);

        // The scripts' and the other stand-ins' static fields, as a new process would have them: their first values are
        // kept at the first Reset and put back (collections as fresh copies) at each later one.
        static List<(FieldInfo f, object v)> statics;
        static void ResetStatics()
        {
            if (statics != null)
            {
                foreach ((FieldInfo f, object v) in statics) f.SetValue(null, Fresh(v));
                return;
            }
            statics = new List<(FieldInfo, object)>();
            HashSet<Type> types = new HashSet<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != typeof(Player).Assembly && a.GetName().Name != "Assembly-CSharp") continue;
                foreach (Type t in a.GetTypes())
                {
                    if (IsEngine(t) || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (!t.ContainsGenericParameters) types.Add(t);
                    for (Type b = t.BaseType; b != null; b = b.BaseType) if (b.IsConstructedGenericType && !b.ContainsGenericParameters) types.Add(b);
                }
            }
            foreach (Type t in types)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, Fresh(f.GetValue(null))));
            }
        }

        static object Fresh(object v)
        {
            if (v is Array a) return a.Clone();
            if (!(v is IEnumerable) || v is string) return v;
            try { return Activator.CreateInstance(v.GetType(), v); } catch (Exception) { return v; }
        }
    }
}
