/*
 * Fires its enter and exit events when a 2D trigger is entered or left. Any collider counts when
 * CheckTag is off; when it is on, only colliders with the chosen tag count.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class Trigger2DAction : MonoBehaviour
{
    [Tag, ShowIf(nameof(CheckTag))] public string Tag;
    public bool CheckTag = true;
    [Foldout("On Trigger Enter")] public UnityEvent OnTriggerEnterEvent;
    [Foldout("On Trigger Exit")] public UnityEvent OnTriggerExitEvent;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!CheckTag || (CheckTag && other.CompareTag(Tag)))
        {
            OnTriggerEnterEvent?.Invoke();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!CheckTag || (CheckTag && other.CompareTag(Tag)))
        {
            OnTriggerExitEvent?.Invoke();
        }
    }
}
