/*
 * Polls the key every frame and invokes the event once, on the frame the key is pressed.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeyEvent : MonoBehaviour
{
    public KeyCode KeyCode;
    public UnityEvent Event;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode))
        {
            Event?.Invoke();
        }
    }
}
