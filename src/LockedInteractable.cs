/*
 * Interactable locked behind a list of required pickups. Its own Action does nothing; subclasses
 * such as Door override it and call requiredObjects.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class LockedInteractable : InteractableObject
{
	[Dropdown("Inventario")]
	public List<PickupData> neededObjects = new List<PickupData>();

	public override void Action()
	{
	}

	/// <summary>
	/// Returns true only if every needed object appears in the given list, compared by reference.
	/// An empty neededObjects list always passes.
	/// </summary>
	public virtual bool requiredObjects(List<PickupData> myInventory)
	{
		for (int i = 0; i < neededObjects.Count; i++)
		{
			if (!myInventory.Contains(neededObjects[i]))
			{
				return false;
			}
		}
		return true;
	}

	public virtual void addElement(PickupData element)
	{
		neededObjects.Add(element);
	}

	public virtual void removeElement(PickupData element)
	{
		neededObjects.Remove(element);
	}
}
