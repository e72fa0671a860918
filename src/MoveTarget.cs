/*
 * Moves another transform to this object's pose, or back to the pose that transform had when first
 * captured. In the editor the move is applied at once. In builds it is queued and applied in
 * LateUpdate, which with execution order 100 runs after default-order scripts.
 */
using NaughtyAttributes;
using UnityEngine;

[DefaultExecutionOrder(100)]
public class MoveTarget : MonoBehaviour
{
    public Transform Target;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private bool initialized;
    private Vector3 queuedPosition;
    private Quaternion queuedRotation;
    private bool queued;

    private void Start()
    {
        // Discards any move queued before this Start, such as one requested from an earlier
        // script's Start.
        Initialize();
        queued = false;
    }

    private void Initialize()
    {
        // Captures the target's pose only once, so Return always goes back to where the target was
        // at the first Start, Move or Return.
        if (!initialized)
        {
            initialPosition = Target.position;
            initialRotation = Target.rotation;
            initialized = true;
        }
    }

    [Button("Move Target")]
    public void Move()
    {
        Initialize();
        Move(transform.position, transform.rotation);
    }

    [Button("Return Target")]
    public void Return()
    {
        Initialize();
        Move(initialPosition, initialRotation);
    }

    private void Move(Vector3 position, Quaternion rotation)
    {
        // Applying it in last frame to fix the play order
        if (Application.isEditor)
            MoveInstant(position, rotation);
        else
            QueueMove(position, rotation);
    }

    private void MoveInstant(Vector3 position, Quaternion rotation)
    {
        if (Target)
        {
            Target.SetPositionAndRotation(position, rotation);
        }
    }

    private void QueueMove(Vector3 position, Quaternion rotation)
    {
        queuedPosition = position;
        queuedRotation = rotation;
        queued = true;
    }

    private void LateUpdate()
    {
        if (queued)
        {
           MoveInstant(queuedPosition, queuedRotation);
           queued = false;
        }
    }
}
