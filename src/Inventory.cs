/*
 * Keeps held pickups in a list asset that allows duplicates and is looked up either by reference
 * or by item name.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "Inventory", menuName = "Scriptable Objects/Inventory")]
public class Inventory : ScriptableObject
{
	[Header("Inventario")]
 	public List<PickupData> currentObjects = new List<PickupData>();
	public void addPickupToInventory(PickupData pickup)
    {
        currentObjects.Add(pickup);
    }

    public void removePickup(PickupData pickup)
    {
		// Removes only the first matching entry; removing a pickup that is not held does nothing.
		currentObjects.Remove(pickup);
	}

	public bool HasItem(string itemName)
	{
		foreach(var item in currentObjects)
		{
			// Matches on ItemName with an ordinal, case-sensitive comparison. A null itemName or a
			// null list entry throws.
			if(itemName.Equals(item.ItemName))
			{
				return true;
			}
		}
		return false;
	}

    [Button]
    public void Clear()
    {
        currentObjects.Clear();
    }
}
