/*
 * On first use, asks the player to check for the water mask. It then ignores uses until the base
 * cooldown clears wasActivated, which is set even when there is no player.
 */
using UnityEngine;

public class Water : InteractableObject
{
    public override void Action()
    {
        if (!wasActivated)
        {            
            if (GameManager.Instance.Player != null)
            {
                GameManager.Instance.Player.CheckWaterMask();
            }            
            wasActivated = true;
        }
        
    }
}
