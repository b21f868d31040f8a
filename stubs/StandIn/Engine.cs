// Part of the engine stand-in (Unity is the host and is not rebuilt): the scene's objects, the
// lifecycle of behaviours (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), the frame loop with
// coroutines, InvokeRepeating, end-of-frame Destroy and the continuations that `await` posts
// back to the frame loop, as Unity's synchronization context does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances Time.time and Time.deltaTime by exactly this constant, whatever real
        /// time has passed, whereas Unity measures deltaTime from the real frame time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        private static readonly List<GameObject> s_Scene = new List<GameObject>();
        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();
        private static MethodInfo[] s_InitMethods;
        private static readonly FrameContext s_Context = new FrameContext();
        private static Thread s_MainThread;

        [ThreadStatic]
        internal static bool CreatingAsset;

        public static bool IsBooted { get; private set; }

        /// <summary>The platform Application.platform reports; set by the host.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>The folder Application.persistentDataPath names; set by the host.</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "StandIn", "PersistentData");

        /// <summary>The name of the active scene (SceneManager.GetActiveScene); set by the host.</summary>
        public static string ActiveSceneName { get; set; } = "";

        /// <summary>The URLs the app asked the system to open (Application.OpenURL), in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>The graphics API SystemInfo.graphicsDeviceType reports; set by the host.</summary>
        public static UnityEngine.Rendering.GraphicsDeviceType GraphicsDevice { get; set; } = UnityEngine.Rendering.GraphicsDeviceType.Direct3D11;

        /// <summary>The content roots (product folders holding Resources/ and ProjectSettings/).</summary>
        public static IReadOnlyList<string> ContentRoots { get; private set; } = Array.Empty<string>();

        /// <summary>Everything logged through Debug, in order.</summary>
        public static List<(LogType type, string message)> Log { get; } = new List<(LogType, string)>();

        /// <summary>Echo the log to the console (the example does).</summary>
        public static bool EchoLog { get; set; }

        /// <summary>Resets the scene and loads the content roots; runs [RuntimeInitializeOnLoadMethod] methods.</summary>
        public static void Boot(params string[] contentRoots)
        {
            s_MainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(s_Context);
            foreach (var go in s_Scene.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            s_Scene.Clear();
            s_Routines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            while (s_Context.Queue.TryDequeue(out _)) { }
            Log.Clear();
            Time.frameCount = 0;
            Time.time = 0;
            Time.deltaTime = FrameTime;
            // Boot always resets the reported platform to WindowsPlayer, whatever machine runs it,
            // whereas Unity's Application.platform reports the platform actually running.
            Platform = RuntimePlatform.WindowsPlayer;
            ActiveSceneName = "";
            OpenedUrls.Clear();
            GraphicsDevice = UnityEngine.Rendering.GraphicsDeviceType.Direct3D11;
            ContentRoots = contentRoots.Select(Path.GetFullPath).ToArray();
            AssetLoader.Reset();
            // Saved preferences are wiped on every boot, whereas Unity's PlayerPrefs persist
            // across launches.
            PlayerPrefs.Clear();
            VRDevices.Reset();
            MicrophoneDevice.Reset();
            Desktop.Reset();
            LoadLayers();
            IsBooted = true;
            // The assemblies do not change within a process: they are searched once.
            s_InitMethods ??= LoadAssemblies().SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null).ToArray();
            // Every [RuntimeInitializeOnLoadMethod] method runs here at the end of Boot, and the
            // attribute's load type is never read, whereas Unity calls each method at the stage
            // its RuntimeInitializeLoadType names (before or after the scene loads, and so on).
            foreach (var m in s_InitMethods)
            {
                Call(null, m);
            }
        }

        private static IEnumerable<Assembly> LoadAssemblies()
        {
            var stubs = typeof(Engine).Assembly;
            var result = new List<Assembly>();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var asm = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (asm != stubs && asm.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                    {
                        result.Add(asm);
                    }
                }
                catch (BadImageFormatException)
                {
                    // a native library beside the assemblies
                }
            }
            return result;
        }

        private static void LoadLayers()
        {
            s_Layers.Clear();
            string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
            for (int i = 0; i < builtin.Length; i++)
            {
                if (builtin[i] != null)
                {
                    s_Layers[builtin[i]] = i;
                }
            }
            foreach (var root in ContentRoots)
            {
                var file = Path.Combine(root, "ProjectSettings", "Layers.json");
                if (File.Exists(file))
                {
                    foreach (var kv in JsonNode.Parse(File.ReadAllText(file)).AsObject())
                    {
                        s_Layers[kv.Key] = kv.Value.GetValue<int>();
                    }
                }
            }
        }

        public static int NameToLayer(string name) => name != null && s_Layers.TryGetValue(name, out var l) ? l : -1;

        /// <summary>Runs frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds (checked before each frame); false if it never does.
        /// Between frames it waits briefly for work that other threads post (I/O completing).
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (s_Context.Queue.IsEmpty)
                {
                    s_Context.Posted.WaitOne(2);
                }
                Frame();
            }
            return condition();
        }

        private static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            Time.frameCount++;
            Time.time += FrameTime;
            Time.deltaTime = FrameTime;

            var behaviours = Behaviours().ToList();
            foreach (var b in behaviours)
            {
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    var start = Reflect.Message(b.GetType(), "Start");
                    if (start != null && Call(b, start) is IEnumerator routine)
                    {
                        StartCoroutine(b, routine);
                    }
                }
            }
            foreach (var b in behaviours)
            {
                // Only Update is sent each frame; FixedUpdate and LateUpdate are never called
                // here, whereas Unity calls both.
                if (b.m_Started && b.isActiveAndEnabled && Reflect.Message(b.GetType(), "Update") is MethodInfo update)
                {
                    Call(b, update);
                }
            }
            foreach (var r in s_Routines.ToList())
            {
                if (!r.Handle.m_Done)
                {
                    Resume(r, false);
                }
            }
            s_Routines.RemoveAll(r => r.Handle.m_Done);
            foreach (var inv in s_Invokes.ToList())
            {
                if (inv.Next <= Time.time + 1e-4f && inv.Owner && inv.Owner.gameObject.activeInHierarchy && s_Invokes.Contains(inv))
                {
                    inv.Next += inv.Rate;
                    Call(inv.Owner, Reflect.FindMethod(inv.Owner.GetType(), inv.Method, 0));
                }
            }
            foreach (var p in s_PendingDestroy.Where(p => p.time <= Time.time + 1e-4f).ToList())
            {
                s_PendingDestroy.Remove(p);
                DestroyNow(p.obj);
            }
            for (int n = 0; n < 100000 && s_Context.Queue.TryDequeue(out var work); n++)
            {
                try
                {
                    work.callback(work.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return s_Scene.Where(g => !g.m_Destroyed).SelectMany(g => g.m_Components.OfType<MonoBehaviour>())
                .OrderBy(b => Reflect.ExecutionOrder(b.GetType()))
                .ThenBy(b => b.GetInstanceID());
        }

        internal static object Call(object target, MethodInfo method, params object[] args)
        {
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static void Message(MonoBehaviour b, string name)
        {
            var m = Reflect.Message(b.GetType(), name);
            if (m != null)
            {
                Call(b, m);
            }
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go) => s_Scene.Add(go);

        public static IEnumerable<GameObject> SceneObjects() => s_Scene.Where(g => !g.m_Destroyed).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed))
                {
                    yield return c;
                }
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour b && !c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy)
            {
                Activate(b);
            }
        }

        /// <summary>Awake (once), then OnEnable when enabled, for a behaviour whose object is active.</summary>
        private static void Activate(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Message(b, "Awake");
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && b.gameObject.activeInHierarchy && !b.m_Destroyed)
            {
                b.m_OnEnableCalled = true;
                Message(b, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Message(b, "OnDisable");
            }
        }

        /// <summary>Runs Awake/OnEnable for the behaviours of a freshly built tree (Instantiate).</summary>
        internal static void ActivateTree(GameObject root)
        {
            if (root.m_IsAsset || !root.activeInHierarchy)
            {
                return;
            }
            foreach (var b in root.GetComponentsInChildren<MonoBehaviour>(false))
            {
                if (!b.m_Destroyed)
                {
                    Activate(b);
                }
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.activeInHierarchy == wasActive)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                ActivateTree(go);
            }
            else
            {
                foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Deactivate(b);
                    StopAllCoroutines(b);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour, bool wasActiveAndEnabled)
        {
            if (behaviour is MonoBehaviour b && !b.gameObject.m_IsAsset && b.isActiveAndEnabled != wasActiveAndEnabled)
            {
                if (b.isActiveAndEnabled)
                {
                    Activate(b);
                }
                else
                {
                    Deactivate(b);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj)
            {
                s_PendingDestroy.Add((obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var b in all.OfType<MonoBehaviour>())
                {
                    Deactivate(b);
                }
                foreach (var b in all.OfType<MonoBehaviour>())
                {
                    DestroyBehaviour(b);
                }
                go.transform.parent?.m_Children.Remove(go.transform);
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.m_Destroyed = true;
                    t.m_Destroyed = true;
                    foreach (var c in t.gameObject.m_Components)
                    {
                        c.m_Destroyed = true;
                    }
                    s_Scene.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity refuses it and
                // logs an error telling the caller to destroy the game object instead.
                if (c is Transform)
                {
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    Deactivate(b);
                    DestroyBehaviour(b);
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyBehaviour(MonoBehaviour b)
        {
            StopAllCoroutines(b);
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, b));
            if (b.m_Awoken && !b.m_Destroyed)
            {
                Message(b, "OnDestroy");
            }
            b.m_Destroyed = true;
            b.m_DestroyCts?.Cancel();
        }

        // ---- coroutines ----

        private sealed class Routine
        {
            public MonoBehaviour Owner;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Waiting;
            public float WaitUntilTime;
            public readonly Coroutine Handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { Owner = owner };
            r.Stack.Push(routine);
            s_Routines.Add(r);
            Resume(r, true);
            return r.Handle;
        }

        /// <summary>Advances a coroutine until it yields something that waits, or ends.</summary>
        private static void Resume(Routine r, bool first)
        {
            if (!r.Owner)
            {
                r.Handle.m_Done = true;
                return;
            }
            if (!first)
            {
                switch (r.Waiting)
                {
                    case WaitForSeconds _ when Time.time + 1e-4f < r.WaitUntilTime:
                        return;
                    case Coroutine c when !c.m_Done:
                        return;
                    case AsyncOperation op when !op.isDone:
                        return;
                }
            }
            r.Waiting = null;
            while (r.Stack.Count > 0)
            {
                var top = r.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    r.Handle.m_Done = true;
                    return;
                }
                if (r.Handle.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    // A finished nested routine hands control back to its parent in the same frame.
                    r.Stack.Pop();
                    continue;
                }
                if (top is CustomYieldInstruction)
                {
                    return;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    r.Stack.Push(nested);
                    continue;
                }
                // Any other yielded value, such as null, WaitForEndOfFrame or WaitForFixedUpdate,
                // resumes in the coroutine pass of the next frame, so WaitForEndOfFrame resumes a
                // frame later than in Unity, which resumes it at the end of the same frame after
                // rendering.
                r.Waiting = current;
                if (current is WaitForSeconds w)
                {
                    r.WaitUntilTime = Time.time + w.m_Seconds;
                }
                return;
            }
            r.Handle.m_Done = true;
        }

        internal static void StopCoroutine(Coroutine handle)
        {
            if (handle != null)
            {
                handle.m_Done = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var r in s_Routines.Where(r => ReferenceEquals(r.Owner, owner)))
            {
                r.Handle.m_Done = true;
            }
        }

        // ---- InvokeRepeating ----

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Next;
            public float Rate;
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Method = method, Next = Time.time + time, Rate = rate });
        }

        // ---- log ----

        internal static void WriteLog(LogType type, object message)
        {
            var text = message is Exception e ? e.ToString() : message?.ToString() ?? "Null";
            lock (Log)
            {
                Log.Add((type, text));
            }
            if (EchoLog)
            {
                Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            }
        }

        // ---- await continuations ----

        private sealed class FrameContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public readonly AutoResetEvent Posted = new AutoResetEvent(false);

            public override void Post(SendOrPostCallback d, object state)
            {
                Queue.Enqueue((d, state));
                Posted.Set();
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == s_MainThread)
                {
                    d(state);
                }
                else
                {
                    using var done = new ManualResetEventSlim();
                    Queue.Enqueue((s => { d(s); done.Set(); }, state));
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
