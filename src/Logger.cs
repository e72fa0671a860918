/*
 * Forwards a string to Debug.Log, so logging can be wired as a UnityEvent target.
 */
using UnityEngine;

public class Logger : MonoBehaviour
{
    public void Log(string message)
    {
        Debug.Log(message);
    }
}
