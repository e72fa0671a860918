/*
 * Component that raises UnityEvents set in the inspector at Awake, Start and OnDisable, each only
 * when its Use flag is on; the flags also show or hide the matching event field.
 */
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;

namespace Ibis.Events
{
    public class MonoEvent : MonoBehaviour
    {
        public bool UseAwake;
        [ShowIf(nameof(UseAwake))] 
        [Foldout("Awake")]
        public UnityEvent OnAwake;
        public bool UseStart;
        [ShowIf(nameof(UseStart))] 
        [Foldout("Start")]
        public UnityEvent OnStart;
        public bool UseOnDisable;
        [ShowIf(nameof(UseOnDisable))] 
        [Foldout("OnDisable")]
        public UnityEvent OnDisabled;

        void Awake()
        {
            if (UseAwake)
            {
                OnAwake?.Invoke();
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            if (UseStart)
            {
                OnStart?.Invoke();
            }
        }

        /// <summary>
        /// Unity also calls this when the object is destroyed, so OnDisabled can fire more than
        /// once over the object's life.
        /// </summary>
        private void OnDisable()
        {
            if (UseOnDisable)
            {
                OnDisabled?.Invoke();
            }
        }
    }
}
