// Stand-in for UnityEngine.Object and ScriptableObject (engine stand-in; no Unity here).
// A destroyed Object compares equal to null and is false as a bool, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public partial class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            // A destroyed object still returns its name here, while Unity throws
            // MissingReferenceException when name is read after destruction.
            get => objectName;
            set => objectName = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// Uses the short type name, giving "Cube (GameObject)", where Unity prints "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        public override int GetHashCode() => instanceId;

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => IsAlive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f)
            {
                World.Current.DelayedDestroys.Add((Time.time + t, obj));
                return;
            }
            World.Current.PendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(World.Current.DontDestroyScene);
        }

        /// <summary>Destruction work for the subclasses: components and objects override it.</summary>
        internal virtual void OnDestroyedByEngine()
        {
            destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, position, rotation);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
            => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        /// <summary>
        /// sortMode is ignored, so results come in World.Current.FindAll order even for InstanceID,
        /// which Unity sorts by instance ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object
            => World.Current.FindAll(typeof(T), inactive == FindObjectsInactive.Include).Cast<T>().ToArray();

        public static T FindFirstObjectByType<T>() where T : Object
            => FindObjectsByType<T>(FindObjectsSortMode.InstanceID).FirstOrDefault();

        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object
            => FindObjectsByType<T>(inactive, FindObjectsSortMode.InstanceID).FirstOrDefault();

        public static T FindAnyObjectByType<T>() where T : Object => FindFirstObjectByType<T>();

        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindFirstObjectByType<T>(inactive);

        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Serializer.ApplyDefaults(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }
}
