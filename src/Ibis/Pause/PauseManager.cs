/*
 * Singleton that keeps a list of IPausable objects and, through Pause(bool), sets the shared
 * static Paused flag and calls Pause or Unpause on each one. Objects join and leave through the
 * static Suscribe and Unsuscribe, which do nothing until an instance has run Awake. The execution
 * order of -10 runs this Awake ahead of scripts at the default order, so their Awake calls can
 * already register.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

namespace Ibis.Pause
{
    /// <summary>
    /// Manages the object that use the IPausable interface
    /// </summary>
    // This makes the script execute before the other scripts in the scene
    [DefaultExecutionOrder(-10)]
    public class PauseManager : MonoBehaviour
    {
        public static PauseManager _Instance;
        /// <summary>
        /// Static, so code can read it without the instance, and the inspector buttons' EnableIf
        /// conditions can use it.
        /// </summary>
        public static bool Paused;

        [ShowNativeProperty]
        public bool IsPaused
        {
            get { return Paused; }
        }
        protected static bool NotPaused => !Paused;
        protected List<IPausable> pausables = new List<IPausable>();

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        public static void Suscribe(IPausable pausable)
        {
            if (_Instance != null)
            {
                // The Contains check keeps each object in the list once, so one call pauses it
                // once.
                if (!_Instance.pausables.Contains(pausable))
                {
                    _Instance.pausables.Add(pausable);
                }
            }
        }

        public static void Unsuscribe(IPausable pausable)
        {
            if (_Instance != null)
            {
                if (_Instance.pausables.Contains(pausable))
                {
                    _Instance.pausables.Remove(pausable);
                }
            }
        }

        /// <summary>
        /// The flag is set before the loop, so each object already sees the new state when it is
        /// notified; repeating the current state notifies every object again.
        /// </summary>
        public void Pause(bool pause = true)
        {
            Paused = pause;
            foreach (IPausable o in pausables)
            {
                if (Paused)
                {
                    o.Pause();
                }
                else
                {
                    o.Unpause();
                }
            }
        }

        [Button]
        [EnableIf("NotPaused")]
        public void Pause()
        {
            Pause(true);
        }

        [Button]
        [EnableIf("Paused")]
        public void Unpause()
        {
            Pause(false);
        }
    }
}
