/*
 * Crafts masks in a fixed order: first the jump mask, then the dark mask once the jump mask is
 * held. Each use checks the shared inventory by item name and plays a success or failure dialogue.
 * On success it also adds the mask and removes the listed ingredients.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftingTable : InteractableObject
{
    public PickupData JumpMask;

    public PickupData DarkMask;

    public List<PickupData> JumpMaskIngredients = new List<PickupData>();

    public List<PickupData> DarkMaskIngredients = new List<PickupData>();

    public string JumpMaskSuccessDialogue;
    public string JumpMaskFailureDialogue;

    public string DarkMaskSuccessDialogue;
    public string DarkMaskFailureDialogue;
    public override void Action()
    {
        if (!InventoryManager.instance.inventory.HasItem("JumpMask"))
        {
            // Readiness is tested against these names, but what gets consumed is whatever
            // JumpMaskIngredients holds.
            if (InventoryManager.instance.inventory.HasItem("Ranejo1") && InventoryManager.instance.inventory.HasItem("Ranejo2"))
            {
                DialogueManager.Instance.StartDialogue(JumpMaskSuccessDialogue);
                InventoryManager.instance.inventory.addPickupToInventory(JumpMask);
                // removePickup drops one matching entry for each list item, so an ingredient
                // listed twice removes two copies.
                foreach (var item in JumpMaskIngredients)
                {
                    InventoryManager.instance.inventory.removePickup(item);
                }
            }
            else
            {
                DialogueManager.Instance.StartDialogue(JumpMaskFailureDialogue);
                return;
            }


        }
        else if(!InventoryManager.instance.inventory.HasItem("DarkMask"))
        {
            if (InventoryManager.instance.inventory.HasItem("Meowl1") && InventoryManager.instance.inventory.HasItem("Meowl2"))
            {
                DialogueManager.Instance.StartDialogue(DarkMaskSuccessDialogue);
                InventoryManager.instance.inventory.addPickupToInventory(DarkMask);
                foreach (var item in DarkMaskIngredients)
                {
                    InventoryManager.instance.inventory.removePickup(item);
                }
            }
            else
            {
                DialogueManager.Instance.StartDialogue(DarkMaskFailureDialogue);
            }
            
        }
        
    }
}
