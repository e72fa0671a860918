// Stand-in for UnityUtils' Singleton<T> and PersistentSingleton<T> (no Unity here): one instance per
// type, found in the world or created on first use; the persistent one survives loads and drops duplicates.
using UnityEngine;

namespace UnityUtils
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        protected static T instance;

        // One hook per closed type: a fresh world has no instance of any singleton.
        static Singleton() => Host.OnReset(() => instance = null);

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindAnyObjectByType<T>();
                    if (instance == null) instance = new GameObject(typeof(T).Name + " Auto-Generated").AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = this as T;
        }
    }

    public class PersistentSingleton<T> : Singleton<T> where T : Component
    {
        protected override void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            transform.SetParent(null);
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
}
