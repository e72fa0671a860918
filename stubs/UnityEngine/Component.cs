// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (engine stand-in; no Unity here).
// Messages (Awake, OnEnable, Start, Update, ...) are found by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef.transform;

        public override string name
        {
            get => gameObjectRef != null ? gameObjectRef.name : base.name;
            set { if (gameObjectRef != null) gameObjectRef.name = value; }
        }

        public string tag
        {
            get => gameObjectRef.tag;
            set => gameObjectRef.tag = value;
        }

        public bool CompareTag(string t) => gameObjectRef.CompareTag(t);

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRef.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectRef.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => gameObjectRef.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObjectRef.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, value, options);

        /// <summary>The object became active in the hierarchy.</summary>
        internal virtual void OnBecameActive() { }

        /// <summary>The object stopped being active in the hierarchy.</summary>
        internal virtual void OnBecameInactive() { }

        internal override void OnDestroyedByEngine()
        {
            base.OnDestroyedByEngine();
            gameObjectRef?.components.Remove(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool enabledSelf = true;
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) World.Current.CallEnable(this);
                else World.Current.CallDisable(this);
            }
        }

        public bool isActiveAndEnabled => enabledSelf && gameObjectRef != null && gameObjectRef.activeInHierarchy;

        internal override void OnBecameActive() => World.Current.Wake(this);

        internal override void OnBecameInactive()
        {
            if (enableCalled) World.Current.CallDisable(this);
            if (this is MonoBehaviour mb) World.Current.StopCoroutinesOf(mb);
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return World.Current.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
            => StartCoroutine((IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null));

        /// <summary>
        /// Unity also has StopCoroutine(string) and StopAllCoroutines; this stub has neither, so a
        /// coroutine started by method name can only be stopped through the Coroutine it returns.
        /// </summary>
        public void StopCoroutine(Coroutine routine) => World.Current.StopCoroutine(routine);

        public void StopCoroutine(IEnumerator routine) => World.Current.StopCoroutine(this, routine);

        public void Invoke(string methodName, float time) => World.Current.Invokes.Add(new World.PendingInvoke(this, methodName, Time.time + time));

        public void CancelInvoke() => World.Current.Invokes.RemoveAll(i => i.Target == this);

        public void CancelInvoke(string methodName) => World.Current.Invokes.RemoveAll(i => i.Target == this && i.Method == methodName);
    }
}
