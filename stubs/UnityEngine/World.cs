// Stand-in for Unity's player loop (engine stand-in; no Unity here): the world's objects, the
// message order, coroutines, Invoke and end-of-frame destruction. The host steps it (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class World
    {
        internal static World Current = new World();

        internal readonly List<GameObject> AllObjects = new List<GameObject>();
        internal readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal readonly List<Object> PendingDestroys = new List<Object>();
        internal readonly List<(float time, Object obj)> DelayedDestroys = new List<(float, Object)>();
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        /// <summary>Components added while a scene is being built: woken together once it is built.</summary>
        internal List<Component> DeferredWakes;
        internal bool BuildingPrefab;
        internal readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
        internal readonly List<SceneData> Scenes = new List<SceneData>();
        internal SceneData ActiveScene;
        internal SceneData BuildingScene;
        internal bool QuitRequested;
        internal bool InFrame;

        internal World()
        {
            ActiveScene = new SceneData("Untitled", 0) { isLoaded = true };
            Scenes.Add(ActiveScene);
        }

        internal SceneData SceneForNewObjects => BuildingScene ?? ActiveScene;

        internal sealed class PendingInvoke
        {
            public readonly MonoBehaviour Target;
            public readonly string Method;
            public readonly float Time;

            public PendingInvoke(MonoBehaviour target, string method, float time)
            {
                Target = target;
                Method = method;
                Time = time;
            }
        }

        private static int OrderOf(Type type)
            => type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        private IEnumerable<MonoBehaviour> Ordered()
            => Behaviours.ToArray().OrderBy(b => OrderOf(b.GetType()));

        /// <summary>Awake (once, when the object is first active) then OnEnable if enabled.</summary>
        internal void Wake(Component c)
        {
            if (DeferredWakes != null)
            {
                DeferredWakes.Add(c);
                return;
            }
            if (!(c is Behaviour b) || b.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour mb) Behaviours.Add(mb);
                Messages.Send(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b.enableCalled) CallEnable(b);
        }

        /// <summary>Wakes a batch the way a scene load does: every Awake/OnEnable in execution order.</summary>
        internal void WakeAll(IEnumerable<Component> batch)
        {
            foreach (Component c in batch.OrderBy(c => OrderOf(c.GetType())).ToList()) Wake(c);
        }

        internal void CallEnable(Behaviour b)
        {
            b.enableCalled = true;
            Messages.Send(b, "OnEnable");
        }

        internal void CallDisable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Messages.Send(b, "OnDisable");
        }

        internal Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.Finished = true;
            Coroutines.Remove(co);
        }

        internal void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in Coroutines.Where(c => c.Owner == owner && c.Root == routine).ToList()) StopCoroutine(co);
        }

        internal void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine co in Coroutines.Where(c => c.Owner == owner).ToList()) StopCoroutine(co);
        }

        internal IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return AllObjects.Where(g => !g.isPrefab && (includeInactive || g.activeInHierarchy)).ToList();
            return AllObjects.Where(g => !g.isPrefab && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c))
                .Cast<Object>()
                .ToList();
        }

        /// <summary>One frame: Start, fixed steps and physics, Update, coroutines, LateUpdate, destruction.</summary>
        internal void Frame(float dt)
        {
            InFrame = true;
            try
            {
                Time.Advance(dt);
                SceneManager.RunNextFrameLoads();
                CallStarts();
                Time.inFixedTimeStep = true;
                while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
                {
                    Time.fixedAccumulator -= Time.fixedDeltaTime;
                    foreach (MonoBehaviour b in Ordered()) if (IsRunning(b)) Messages.Send(b, "FixedUpdate");
                    PhysicsWorld.Step(Time.fixedDeltaTime);
                }
                Time.inFixedTimeStep = false;
                CallStarts();
                foreach (MonoBehaviour b in Ordered()) if (IsRunning(b)) Messages.Send(b, "Update");
                RunInvokes();
                foreach (Coroutine co in Coroutines.ToList())
                {
                    if (!co.Finished && co.Owner && co.Ready()) co.Step();
                }
                SceneManager.StepAsyncOperations();
                foreach (MonoBehaviour b in Ordered()) if (IsRunning(b)) Messages.Send(b, "LateUpdate");
                EndOfFrame();
            }
            finally
            {
                InFrame = false;
                Input.EndFrame();
            }
        }

        private static bool IsRunning(MonoBehaviour b) => !b.destroyed && b.started && b.isActiveAndEnabled;

        private void CallStarts()
        {
            foreach (MonoBehaviour b in Ordered())
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }
        }

        private void RunInvokes()
        {
            foreach (PendingInvoke inv in Invokes.Where(i => i.Time <= Time.time).OrderBy(i => i.Time).ToList())
            {
                Invokes.Remove(inv);
                if (inv.Target) Messages.Send(inv.Target, inv.Method);
            }
        }

        internal void EndOfFrame()
        {
            foreach (var delayed in DelayedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                DelayedDestroys.Remove(delayed);
                PendingDestroys.Add(delayed.obj);
            }
            while (PendingDestroys.Count > 0)
            {
                Object next = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                DestroyNow(next);
            }
        }

        /// <summary>OnDisable then OnDestroy on each component, children first; the objects then equal null.</summary>
        internal void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray().Reverse()) DestroyComponent(c);
                go.OnDestroyedByEngine();
                return;
            }
            if (obj is Component component)
            {
                // Destroying a Transform here destroys its whole GameObject, while Unity refuses
                // to destroy a Transform component and logs an error instead.
                if (component is Transform t) DestroyNow(t.gameObject);
                else DestroyComponent(component);
                return;
            }
            Messages.Send(obj, "OnDisable");
            Messages.Send(obj, "OnDestroy");
            obj.OnDestroyedByEngine();
        }

        private void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                CallDisable(b);
                if (b.awoken) Messages.Send(b, "OnDestroy");
                if (b is MonoBehaviour mb)
                {
                    StopCoroutinesOf(mb);
                    Invokes.RemoveAll(i => i.Target == mb);
                    Behaviours.Remove(mb);
                }
            }
            PhysicsWorld.Forget(c);
            c.OnDestroyedByEngine();
        }
    }

    /// <summary>Finds and calls messages by name, private ones included, as Unity does.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the message with the argument (or without one); false when there is no receiver.</summary>
        internal static bool Send(object target, string name, object argument = null)
        {
            MethodInfo method = argument != null ? Find(target.GetType(), name, 1) : null;
            object[] args = null;
            if (method != null) args = new[] { argument };
            else
            {
                method = Find(target.GetType(), name, 0);
                if (method == null && argument == null)
                {
                    method = Find(target.GetType(), name, 1);
                    if (method != null) args = new object[] { null };
                }
            }
            if (method == null) return false;
            try
            {
                object result = method.Invoke(target, args);
                // Here any message whose method returns an IEnumerator is started as a coroutine,
                // Awake and Update included, while Unity runs only some messages, such as Start,
                // as coroutines and never Awake or Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    World.Current.StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
