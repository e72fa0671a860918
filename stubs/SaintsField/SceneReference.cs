// Stand-in for SaintsField's SceneReference (no Unity editor here): a serialized scene name.
using System;
using UnityEngine;

namespace SaintsField
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] private string sceneName;

        public string name => sceneName;
    }
}
