// Stand-in for Unity.Cinemachine 3 (no Cinemachine here): the live camera is the enabled camera
// with the highest Priority, ties going to the one enabled or prioritized last; the brain moves its
// own transform to the live camera. No lens, follow or blending.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        private static long sequenceCounter;

        public int Priority;

        /// <summary>Order of the last enable or Prioritize, for ties in Priority.</summary>
        internal long Sequence;

        private void OnEnable() => Sequence = ++sequenceCounter;

        /// <summary>Puts this camera first among the cameras of its priority.</summary>
        public void Prioritize() => Sequence = ++sequenceCounter;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        /// <summary>The enabled camera that wins by Priority, then by the latest enable/Prioritize.</summary>
        public CinemachineCamera ActiveVirtualCamera
        {
            get
            {
                CinemachineCamera best = null;
                foreach (CinemachineCamera c in FindObjectsByType<CinemachineCamera>(FindObjectsSortMode.None))
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (best == null || c.Priority > best.Priority || (c.Priority == best.Priority && c.Sequence > best.Sequence)) best = c;
                }
                return best;
            }
        }

        private void LateUpdate()
        {
            CinemachineCamera live = ActiveVirtualCamera;
            if (live == null) return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public class Target
        {
            public Transform Object;
        }

        public List<Target> Targets = new List<Target>();
    }
}
