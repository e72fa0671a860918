using UnityUtils;

namespace TorriVel.Framework
{
    /// <summary>
    /// This class provides a singleton instance that can be used to run coroutines independently of individual MonoBehaviour instances. 
    /// It allows you to start, manage, and stop coroutines from anywhere in your codebase without needing to reference a specific MonoBehaviour.
    /// </summary>
    public class CorrutineRunner : PersistentSingleton<CorrutineRunner>
    {

    }
}
