using UnityEngine;
using PrimeTween;

/// <summary>
/// Teleports only the player currently inside the trigger.
/// </summary>
public class Teleporter : InteractableObject
{
    public TopDownPlayer player;
    public GameObject exit;
    public override void Action()
    {
        if (player)
        {
            // The player first slides to this teleporter over one second, then jumps to the exit.
            Tween.Position(player.transform, transform.position, 1).OnComplete(delegate
            {
                player.transform.position = exit.transform.position;
            });
        }
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            Debug.Log("si");
            player = other.GetComponent<TopDownPlayer>();
        }
    }
    /// <summary>
    /// Any collider leaving clears the player, not only the player's own.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if(player)
        {
            player = null;
        }
    }
}
