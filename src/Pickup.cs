/*
 * When picked up, adds its data to the runtime inventory and destroys its own GameObject.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public PickupData pickupData;

    public void OnPickup()
    {
        InventoryManager.instance.inventoryruntime.addPickupToInventory(pickupData);
        Destroy(gameObject);

    }
}
