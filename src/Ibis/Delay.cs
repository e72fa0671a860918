using System;
using System.Collections;
using UnityEngine;

namespace Ibis
{
    /// <summary>
    /// Runs an action after a number of seconds of scaled game time, on a small runner object that
    /// survives scene loads, so callers need no MonoBehaviour of their own.
    /// </summary>
    public static class Delay
    {
        public static void Seconds(float seconds, Action action)
        {
            // Found each time rather than kept in a static, so no stale runner is reused after a
            // reset.
            Runner runner = UnityEngine.Object.FindAnyObjectByType<Runner>();
            if (runner == null)
            {
                GameObject runnerObject = new GameObject("Delay");
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                runner = runnerObject.AddComponent<Runner>();
            }
            runner.StartCoroutine(Wait(seconds, action));
        }

        private static IEnumerator Wait(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        private class Runner : MonoBehaviour
        {
        }
    }
}
