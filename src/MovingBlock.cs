using PrimeTween;
using UnityEngine;

/// <summary>
/// Alternates moving two units right and back over three seconds on each use.
/// </summary>
public class MovingBlock : InteractableObject
{
    public override void Action()
    {
        if(!wasActivated)
        {
            // The offset is from the current position, so using it mid-tween shifts where it ends
            // up.
            Tween.Position(transform, transform.position + new Vector3(2, 0, 0), 3);
            wasActivated = true;
        }
        else
        {
            Tween.Position(transform, transform.position - new Vector3(2, 0, 0), 3);
            wasActivated = false;
        }
    }
}
