/*
 * Component that raises UnityEvents when a 2D collider with a chosen tag enters or leaves this
 * object's trigger. With UseGlobalTag on, GlobalTag is checked in both directions; otherwise each
 * direction checks its own tag.
 */
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;

namespace Ibis.Events
{
    public class Trigger2DEvent : MonoBehaviour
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
        /// The per-direction tag fields are shown only when the global tag is off and that
        /// direction is enabled.
        /// </summary>
        bool OverrideEnterTag => !UseGlobalTag && UseOnTriggerEnter;
        bool OverrideExitTag => !UseGlobalTag && UseOnTriggerExit;

        private void OnTriggerEnter2D(Collider2D other)
        {
            // UseOnTriggerEnter is not checked here, so the enter event fires on any tag match;
            // the flag only drives the inspector.
            if (other.CompareTag(UseGlobalTag ? GlobalTag : OnTriggerEnterTag))
            {
                OnTriggerEnterEvent?.Invoke();
            }
        }
        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag(UseGlobalTag ? GlobalTag : OnTriggerExitTag))
            {
                OnTriggerExitEvent?.Invoke();
            }
        }
    }
}
