/*
 * Remembers the interactable or pickup whose trigger the use-hitbox last entered, so
 * TopDownPlayer.Interact can act on it.
 */
using UnityEngine;

public class TopDownPlayerUseHitbox : MonoBehaviour
{
    public InteractableObject interactableObject;
    public Pickup pickup;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Layer 10 fills interactableObject and layer 11 fills pickup; GetComponent leaves the
        // field null if the component is missing.
        if (collision.gameObject.layer == 10)
        {
            interactableObject = collision.GetComponent<InteractableObject>();
        }

        //Ya no recoge interactuables al acercanos, pues deberiamos apretar un botón tb para "(Pickup)" eso.
        if (collision.gameObject.layer == 11)
        {
            pickup = collision.GetComponent<Pickup>();
        }
    }

    /// <summary>
    /// Any collider that leaves clears both references, not just the one it set.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (interactableObject != null)
        {
            interactableObject = null;
        }

        if (pickup != null)
        {
            pickup = null;
        }
    }
}
