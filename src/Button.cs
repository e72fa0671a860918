/*
 * Passes one use on to the linked interactable, then ignores further uses until the base cooldown
 * clears wasActivated.
 */
using UnityEngine;
using PrimeTween;

public class Button : InteractableObject
{
	 public InteractableObject interactableObject;
	 public override void Action()
	 {
	 	if(!wasActivated)
 	 	{
	 	 	interactableObject.Action();			
	 	 	wasActivated = true;
	 	}
	 }
}
