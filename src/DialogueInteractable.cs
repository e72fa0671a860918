/*
 * When used, starts its node on the main dialogue runner, unless a dialogue is already running
 * there.
 */
using UnityEngine;

public class DialogueInteractable : InteractableObject
{
    public string DialogueNode;

    public override void Action()
    {
        DialogueManager.Instance.StartDialogue(DialogueNode);
    }
}
