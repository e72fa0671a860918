/*
 * Marker for a spawn point; when selected, it draws a teal wire sphere of radius 1 at its
 * position.
 */
using UnityEngine;

public class PlayerSpawnPosition : MonoBehaviour
{
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.teal;
        Gizmos.DrawWireSphere(transform.position, 1);
    }
}
