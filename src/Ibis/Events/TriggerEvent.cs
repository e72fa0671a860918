/*
 * 3D counterpart of the 2D trigger component: raises UnityEvents when a Collider with a chosen tag
 * enters or leaves this trigger, checking GlobalTag for both directions when UseGlobalTag is on,
 * else each direction's own tag.
 */
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;

namespace Ibis.Events
{
    public class TriggerEvent : MonoBehaviour
    {
        public bool UseGlobalTag;
        [ShowIf("UseGlobalTag")] [Tag]
        public string GlobalTag;
        
        public bool UseOnTriggerEnter;
        [ShowIf("OverrideEnterTag")] [Tag]
        public string OnTriggerEnterTag;
        [ShowIf("UseOnTriggerEnter")]
        public UnityEvent OnTriggerEnterEvent;
        
        public bool UseOnTriggerExit;
        [ShowIf("OverrideExitTag")]
        [Tag]
        public string OnTriggerExitTag;
        [ShowIf("UseOnTriggerExit")]
        public UnityEvent OnTriggerExitEvent;

        /// <summary>
        /// Each per-direction tag field is shown only when the global tag is off and that direction
        /// is enabled.
        /// </summary>
        bool OverrideEnterTag => !UseGlobalTag && UseOnTriggerEnter;
        bool OverrideExitTag => !UseGlobalTag && UseOnTriggerExit;
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag(UseGlobalTag ? GlobalTag : OnTriggerEnterTag))
            {
                OnTriggerEnterEvent?.Invoke();
            }
        }
        private void OnTriggerExit(Collider other)
        {
            // UseOnTriggerExit is not checked here, so the exit event fires on any tag match; the
            // flag only drives the inspector.
            if (other.CompareTag(UseGlobalTag ? GlobalTag : OnTriggerExitTag))
            {
                OnTriggerExitEvent?.Invoke();
            }
        }
    }
}
