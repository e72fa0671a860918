/*
 * Holds the single inventory. Awake points inventoryruntime at the same asset as inventory, so
 * both fields refer to one list.
 */
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager instance;
    public Inventory inventory;
    public Inventory inventoryruntime;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        inventoryruntime = inventory;
    }
}
