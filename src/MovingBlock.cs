using PrimeTween;
using UnityEngine;

/// <summary>
/// Alternates moving two units right and back over three seconds on each use.
/// </summary>
public class MovingBlock : InteractableObject
{
    private Vector3 startPosition;

    private void Start()
    {
        startPosition = transform.position;
    }

    public override void Action()
    {
        if(!wasActivated)
        {
            // The offset is from the start position, so using it mid-tween does not shift where it
            // ends up.
            Tween.Position(transform, startPosition + new Vector3(2, 0, 0), 3);
            wasActivated = true;
        }
        else
        {
            Tween.Position(transform, startPosition, 3);
            wasActivated = false;
        }
    }
}
