// Stand-in for Unity's player loop: the frame loop (driven by the host through Engine), Time,
// coroutines (YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation), Invoke, end-of-frame
// Destroy and scene loading (UnityEngine.SceneManagement).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host API (not Unity's): runs frames and resets the whole engine state.</summary>
    public static class Engine
    {
        /// <summary>Time.deltaTime of each frame.</summary>
        public static float DeltaTime { get; set; } = 1f / 60f;

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Runtime.Step(); }

        /// <summary>Runs frames until done() is true (checked before each frame and after the
        /// last); false if maxFrames ran without it.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Runtime.Step();
            }
            return done();
        }

        /// <summary>Destroys every object at once (OnDestroy is called) and clears the pending
        /// work and the recorded state (see Runtime.Reset).</summary>
        public static void Reset() { Runtime.Reset(); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get { return true; } }
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested)
    /// and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double resumeAt;
        internal bool finished;

        internal bool Ready()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { finished = true; return false; }
            if (Runtime.frame <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Runtime.now + 1e-6 >= resumeAt;
                case Coroutine c: return c.finished;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!finished)
            {
                if (stack.Count == 0) { finished = true; return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Runtime.LogException(e); finished = true; return; }
                if (!moved) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = current;
                waitFrame = Runtime.frame;
                if (current is WaitForSeconds w) resumeAt = Runtime.now + w.seconds;
                return;
            }
        }
    }

    internal static class Runtime
    {
        internal sealed class Invocation { public MonoBehaviour owner; public MethodInfo method; public double due; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> prefabs = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<System.Threading.Tasks.Task> webTasks = new List<System.Threading.Tasks.Task>();
        internal static string pendingScene;
        internal static double now;
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Subtree(child.go)) yield return g;
        }

        /// <summary>Every scene object (prefabs excluded), roots in order, depth first.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject g in Subtree(root)) yield return g;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name; an exception is logged with Debug.LogError and the
        /// frame goes on. A Start that returns IEnumerator runs as a coroutine.</summary>
        static void Send(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return;
            object result = null;
            try { result = m.Invoke(b, null); }
            catch (Exception e) { LogException(e); }
            if (result is IEnumerator routine) StartCoroutine(b, routine);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        /// <summary>After SetActive or SetParent: Awake for components that are now active for the
        /// first time; coroutines of inactive objects stop.</summary>
        internal static void ActivityChanged(GameObject go)
        {
            foreach (GameObject g in Subtree(go).ToList())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && g.activeInHierarchy) Awake(mb);
            StopCoroutines(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            c.Advance();
            // Kept in the order they yielded, so that those waiting as long resume in that order.
            if (!c.finished) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines) if (which(c)) c.finished = true;
            coroutines.RemoveAll(c => c.finished);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay)
        {
            MethodInfo m = FindMethod(owner.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = owner, method = m, due = now + delay });
        }

        static bool Runnable(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>One frame: (a wait of up to DeltaTime of real time while a web request is in
        /// flight); time; Start; Update; coroutines; Invoke timers; iTweens;
        /// LateUpdate; then pending Destroys and a pending scene load.</summary>
        internal static void Step()
        {
            webTasks.RemoveAll(t => t.IsCompleted);
            if (webTasks.Count > 0) System.Threading.Tasks.Task.WaitAny(webTasks.ToArray(), TimeSpan.FromSeconds(Engine.DeltaTime));
            frame++;
            now += Engine.DeltaTime;
            Time.deltaTime = Engine.DeltaTime;
            Time.time = (float)now;

            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (b.awoken && !b.started && Runnable(b)) { b.started = true; any = true; Send(b, "Start"); }
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runnable(b)) Send(b, "Update");

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished || !c.Ready()) continue;
                c.Advance();
                RemoveRef(coroutines, c);
                if (!c.finished) coroutines.Add(c);
            }
            coroutines.RemoveAll(c => c.finished);

            foreach (Invocation inv in invokes.ToArray())
            {
                if (now + 1e-6 < inv.due) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                try { inv.method.Invoke(inv.owner, null); }
                catch (Exception e) { LogException(e); }
            }

            iTween.Tick(Engine.DeltaTime);

            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runnable(b)) Send(b, "LateUpdate");

            ProcessDestroys();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToArray()) if (!root.keepOnLoad) DestroyNow(root);
                SceneManager.Loaded(scene);
                ProcessDestroys();
            }
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> all = Subtree(go).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
                Transform t = go.transform;
                if (t.parentT is null) { RemoveRef(roots, go); RemoveRef(prefabs, go); }
                else RemoveRef(t.parentT.children, t);
            }
            else if (o is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead."); return; }
                if (comp is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                comp.destroyed = true;
                RemoveRef(comp.gameObject.components, comp);
            }
            else o.destroyed = true;
            behaviours.RemoveAll(b => b.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
            StopCoroutines(c => c.owner.destroyed);
        }

        /// <summary>Engine.Reset: destroys every object (scene, DontDestroyOnLoad and prefabs)
        /// at once, then clears pending Invokes, coroutines, Destroys, scene load and tweens, the
        /// scene name and sceneLoaded subscribers, Time, Input, Debug.Logs, Application.OpenedURLs,
        /// AndroidJavaObject.CallCounts and the ad stand-in's statics.</summary>
        internal static void Reset()
        {
            foreach (GameObject root in roots.Concat(prefabs).ToArray()) DestroyNow(root);
            roots.Clear();
            prefabs.Clear();
            behaviours.Clear();
            StopCoroutines(c => true);
            invokes.Clear();
            pendingDestroy.Clear();
            webTasks.Clear();
            pendingScene = null;
            iTween.Clear();
            SceneManager.Reset();
            now = 0;
            frame = 0;
            Time.deltaTime = 0;
            Time.time = 0;
            Input.Reset();
            Debug.Logs.Clear();
            Application.OpenedURLs.Clear();
            AndroidJavaObject.CallCounts.Clear();
            EgretDance.Union.EgretAd.ResetStatics();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static string activeName = "";

        /// <summary>Raised at the end of the frame of a LoadScene, after the old scene's objects
        /// are destroyed: the host builds the new scene's objects here.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = activeName }; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Runtime.pendingScene = sceneName; }

        internal static void Loaded(string sceneName)
        {
            activeName = sceneName;
            if (sceneLoaded == null) return;
            foreach (Delegate d in sceneLoaded.GetInvocationList())
            {
                try { ((UnityAction<Scene, LoadSceneMode>)d)(GetActiveScene(), LoadSceneMode.Single); }
                catch (Exception e) { Runtime.LogException(e); }
            }
        }

        internal static void Reset() { activeName = ""; sceneLoaded = null; }
    }
}
