/*
 * Starts and stops one Yarn node, using either a directly assigned runner or a runner looked up by
 * key in DialogueManager. Starting can add a camera target point to the shared target group.
 * Stopping removes that point again and raises OnDialogueStopped.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using Yarn.Unity;

    public class DialogueTrigger : MonoBehaviour
    {
        public bool UseRunnerDirectly = true;

        public string DialogueNode;

        [ShowIf("UseRunnerDirectly")]
        public DialogueRunner DialogueRunner;

        [HideIf("UseRunnerDirectly")]
        public string DialogueRunnerKey;

    /// <summary>
    /// True only when direct mode is chosen and a runner is assigned; otherwise the key lookup is
    /// used.
    /// </summary>
    private bool HasRunner => UseRunnerDirectly && DialogueRunner != null;

        public CameraTargetPoint TargetPoint;
        public UnityEvent OnDialogueStopped;


        public void StartDialogue()
        {
        // If the direct runner is busy, control falls to the else branch. That branch asks
        // DialogueManager using DialogueRunnerKey, and nothing starts if the key is unknown or its
        // runner is already running.
        if (HasRunner && DialogueRunner.IsDialogueRunning == false)
        {
            DialogueRunner.StartDialogue(DialogueNode);
        }
        else
        {
            DialogueManager.Instance.StartDialogue(DialogueNode, DialogueRunnerKey);
        }

        // The camera target is added whether or not a dialogue actually started.
        if (TargetPoint != null)
        {
            GameManager.Instance.AddToTargetGroup(TargetPoint);
        }
    }

        public void RemoveFromTargetGroup()
        {
            if (TargetPoint != null)
            {
                GameManager.Instance.RemoveFromTargetGroup(TargetPoint);
            }
        }

        public void StopDialogue()
        {
        void Stop(DialogueRunner runner)
        {
            runner.Stop();
            OnDialogueStopped?.Invoke();
        }

        // OnDialogueStopped fires only when a runner was found and stopped.
        if (HasRunner)
        {
            Stop(DialogueRunner);
        }
        else if (DialogueManager.Instance.TryGetRunner(DialogueRunnerKey, out var runner))
        {
            Stop(runner);
        }

        // The target is removed even if no runner was stopped. TargetGroupController treats
        // removing a point that is not in the group as a no-op.
        if (TargetPoint != null)
            {
                GameManager.Instance.RemoveFromTargetGroup(TargetPoint);
            }
        }       
    }
