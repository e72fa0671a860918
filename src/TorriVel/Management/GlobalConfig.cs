using UnityEngine;

namespace TorriVel.Management
{
    /// <summary>
    /// Scene names shared by GameManager and LoadSceneManager, loaded from Resources/GlobalConfig.
    /// </summary>
    public class GlobalConfig : ScriptableObject
    {
        public string GameplaySceneName;
        public string MainMenuSceneName;
        public string CoreSceneName;
    }
}
