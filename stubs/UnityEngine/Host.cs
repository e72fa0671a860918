// The host's part of the engine stand-in: what Unity's player does and the game's code never calls
// (step frames, deliver input, register scenes, set serialized fields). The only API Unity lacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Resets run once by Reset, for stand-ins that keep state of their own.</summary>
        private static readonly List<Action> resetHooks = new List<Action>();

        /// <summary>
        /// A fresh world: no objects, no scenes but an empty one, time at zero, no input. The old
        /// world's objects are destroyed first (OnDisable/OnDestroy run), so the game's static
        /// instances and subscriptions let go of them.
        /// </summary>
        public static void Reset()
        {
            World old = World.Current;
            foreach (GameObject root in old.AllObjects.Where(g => g.transform.parent == null).ToList()) old.DestroyNow(root);
            World.Current = new World();
            Time.ResetState();
            Input.ResetState();
            Cursor.ResetState();
            PlayerPrefs.DeleteAll();
            Debug.Lines.Clear();
            Resources.ResetState();
            PhysicsWorld.ResetState();
            SceneManager.ResetState();
            SceneManager.Builders.Clear();
            SceneManager.BuildOrder.Clear();
            Application.OpenedUrls.Clear();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.version = "1.0";
            foreach (Action hook in resetHooks.ToArray()) hook();
        }

        /// <summary>For package stand-ins: state to clear when the world is reset.</summary>
        internal static void OnReset(Action hook) => resetHooks.Add(hook);

        public static bool QuitRequested => World.Current.QuitRequested;
        public static IReadOnlyList<string> OpenedUrls => Application.OpenedUrls;
        public static IReadOnlyList<(LogType type, string message)> Log => Debug.Lines;

        public static bool EchoLog
        {
            get => Debug.Echo;
            set => Debug.Echo = value;
        }

        public static void ClearLog() => Debug.Lines.Clear();

        public static void SetPlatform(RuntimePlatform platform) => Application.platform = platform;
        public static void SetVersion(string version) => Application.version = version;
        public static void NameLayer(int layer, string name) => LayerMask.SetLayerName(layer, name);

        /// <summary>A scene the game can load by name: the builder makes its objects.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            SceneManager.Builders[name] = builder;
            if (!SceneManager.BuildOrder.Contains(name)) SceneManager.BuildOrder.Add(name);
        }

        /// <summary>Makes objects in the active scene as a scene file would: fields first, then every Awake/OnEnable.</summary>
        public static void Build(Action builder) => SceneManager.Build(World.Current.ActiveScene, builder);

        /// <summary>A prefab asset: outside every scene, never woken, copied by Instantiate.</summary>
        public static GameObject Prefab(string name, Action<GameObject> fill = null)
        {
            World world = World.Current;
            world.BuildingPrefab = true;
            List<Component> previous = world.DeferredWakes;
            world.DeferredWakes = new List<Component>();
            try
            {
                var go = new GameObject(name);
                fill?.Invoke(go);
                return go;
            }
            finally
            {
                world.BuildingPrefab = false;
                world.DeferredWakes = previous;
            }
        }

        /// <summary>Runs frames of the given length (a 60 fps frame by default).</summary>
        public static void Step(int frames = 1, float frameTime = FrameTime)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) World.Current.Frame(frameTime);
        }

        /// <summary>Runs frames until that much real (unscaled) time has passed.</summary>
        public static void Wait(float seconds, float frameTime = FrameTime)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / frameTime - 0.001f));
            Step(frames, frameTime);
        }

        public static void PressKey(KeyCode key)
        {
            if (Input.Held.Add(key)) Input.Down.Add(key);
        }

        public static void ReleaseKey(KeyCode key) => Input.Held.Remove(key);

        /// <summary>Press, one frame, release: a key typed once.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            Step();
            ReleaseKey(key);
        }

        /// <summary>An axis value held until cleared (null clears it and goes back to the keys).</summary>
        public static void SetAxis(string axis, float? value)
        {
            if (value.HasValue) Input.Axes[axis] = value.Value;
            else Input.Axes.Remove(axis);
        }

        /// <summary>Mouse movement for the next frame only ("Mouse X"/"Mouse Y").</summary>
        public static void MoveMouse(float dx, float dy)
        {
            Input.FrameAxes["Mouse X"] = dx;
            Input.FrameAxes["Mouse Y"] = dy;
        }

        /// <summary>Sets a field by name as the inspector would: private ones and auto-property backing fields too.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field '{field}'");
            f.SetValue(target, ConvertValue(value, f.FieldType));
        }

        public static T Get<T>(object target, string field)
        {
            FieldInfo f = FindField(target.GetType(), field)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field '{field}'");
            return (T)f.GetValue(target);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags) ?? t.GetField($"<{name}>k__BackingField", flags);
                if (f != null) return f;
            }
            return null;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsArray && value is System.Collections.IEnumerable items && !(value is string))
            {
                var list = items.Cast<object>().ToList();
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) array.SetValue(ConvertValue(list[i], type.GetElementType()), i);
                return array;
            }
            if (type == typeof(LayerMask) && value is int mask) return (LayerMask)mask;
            if (type.IsEnum) return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }

        /// <summary>An Input System action, as PlayerInput's messages deliver it: "On" + action with its value (a press is 1).</summary>
        public static void SendAction(GameObject target, string action, object value = null)
            => target.SendMessage("On" + action, new UnityEngine.InputSystem.InputValue(value ?? 1f), SendMessageOptions.DontRequireReceiver);

        /// <summary>The pointer moves onto a UI object: its IPointerEnterHandlers hear it.</summary>
        public static void PointerEnter(GameObject target) => Pointer<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));

        public static void PointerExit(GameObject target) => Pointer<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e));

        /// <summary>A click: pointer down, up and click on the object, as the event system sends them.</summary>
        public static void Click(GameObject target)
        {
            Pointer<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
            Pointer<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
            Pointer<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
        }

        private static void Pointer<T>(GameObject target, Action<T, PointerEventData> send)
        {
            if (!target || !target.activeInHierarchy) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerEnter = target };
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                send(handler, data);
            }
        }
    }
}
