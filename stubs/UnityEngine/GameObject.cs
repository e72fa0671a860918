// Stand-in for UnityEngine.GameObject (engine stand-in; no Unity here).
// Components live on GameObjects; AddComponent runs Awake then OnEnable when the object is active.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;
        internal SceneManagement.SceneData sceneData;
        /// <summary>A prefab asset: outside every scene, never woken, only copied by Instantiate.</summary>
        internal bool isPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            World world = World.Current;
            isPrefab = world.BuildingPrefab;
            if (!isPrefab) sceneData = world.SceneForNewObjects;
            AddComponentInternal(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            world.AllObjects.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted and stored, while Unity throws a UnityException when the tag is
        /// not defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            ChangeHierarchy(() => activeSelfValue = value);
        }

        /// <summary>Runs a change, then sends OnEnable/OnDisable where it changed activeInHierarchy.</summary>
        internal void ChangeHierarchy(Action change)
        {
            var before = SelfAndDescendants().Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (g, wasActive) in before)
            {
                bool nowActive = g.activeInHierarchy;
                if (nowActive == wasActive) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (nowActive) c.OnBecameActive();
                    else c.OnBecameInactive();
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants())
                    yield return g;
        }

        internal void MoveToScene(SceneManagement.SceneData data)
        {
            foreach (GameObject g in SelfAndDescendants()) g.sceneData = data;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            Component c = AddComponentInternal(type);
            if (!(c is Transform)) World.Current.Wake(c);
            return c;
        }

        private Component AddComponentInternal(Type type)
        {
            if (type == typeof(RectTransform) && components.Count > 0 && !(components[0] is RectTransform))
            {
                return ((Transform)components[0]).ReplaceWithRectTransform();
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            Serializer.ApplyDefaults(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Messages.Send(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>
        /// This matches the exact name among active objects only; unlike Unity, a name containing
        /// '/' is not followed as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
            => World.Current.AllObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// An undefined, empty or null tag just finds nothing and gives null here, where Unity
        /// throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
            => World.Current.AllObjects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        internal override void OnDestroyedByEngine()
        {
            base.OnDestroyedByEngine();
            World.Current.AllObjects.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
