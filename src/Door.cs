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
	private Vector3 closedPosition;

	private void Start()
	{
		closedPosition = transform.localPosition;
	}

	public override void Action()
	{
		if (requiredObjects(InventoryManager.instance.inventoryruntime.currentObjects))
		{
			if(!wasActivated)
			{
				DialogueManager.Instance.StartDialogue(SuccessDialogueNode);
				// Slides to two units along the door's up axis from where it started, over two seconds;
				// closing slides back there, so a use mid-slide does not shift where it ends up.
				Tween.LocalPosition(transform, closedPosition - transform.up * 2, 2);
				wasActivated = true;
			}
			else
			{
				Tween.LocalPosition(transform, closedPosition, 2);
				wasActivated = false;			
			}
		}
		else
		{
			DialogueManager.Instance.StartDialogue(FailureDialogueNode);
		}

	}
}
