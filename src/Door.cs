using UnityEngine;
using PrimeTween;
using System;

/// <summary>
/// Toggles open and closed when the required items are carried; without them only the failure
/// dialogue plays.
/// </summary>
public class Door : LockedInteractable
{
	public string SuccessDialogueNode;
	public string FailureDialogueNode;
	public override void Action()
	{
		InventoryManager inventoryManager;
		inventoryManager = InventoryManager.instance;
		if (requiredObjects(inventoryManager.inventoryruntime.currentObjects))
		{
			if(!wasActivated)
			{
				DialogueManager.Instance.StartDialogue(SuccessDialogueNode);
				// Slides two units along the door's up axis over two seconds; closing reverses it.
				Tween.LocalPosition(transform, transform.localPosition - transform.up * 2, 2);
				wasActivated = true;
			}
			else
			{
				Tween.LocalPosition(transform, transform.localPosition + transform.up * 2, 2);
				wasActivated = false;			
			}
		}
		else
		{
			DialogueManager.Instance.StartDialogue(FailureDialogueNode);
		}

	}
}
