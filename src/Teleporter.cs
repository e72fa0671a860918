/*
 * Remembers the player while they are inside its trigger. Using it tweens the player to the
 * teleporter's position over one second and then places them at the exit.
 */
using UnityEngine;
using PrimeTween;

public class Teleporter : InteractableObject
{
    public TopDownPlayer player;
    public GameObject exit;
    public override void Action()
    {
        if (player)
        {
            Transform playerTransform = player.transform;
            Tween.Position(playerTransform, transform.position, 1).OnComplete(delegate
            {
                // The move to the exit happens only when the tween completes.
                playerTransform.position = exit.transform.position;
            });
        }
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects tagged Player are stored, and a later one replaces an earlier one.
        if (other.gameObject.tag == "Player")
        {
            Debug.Log("si");
            player = other.GetComponent<TopDownPlayer>();
        }
    }
    /// <summary>
    /// Only the player's own collider leaving clears the player.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if(player && other.gameObject == player.gameObject)
        {
            player = null;
        }
    }
}
