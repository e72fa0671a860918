using Unity.Cinemachine;
using UnityEngine;

/// <summary>
/// A point the dialogue camera can frame: TargetGroupController adds its Target to the camera's
/// target group and removes it again. The same Target instance is kept, so the group finds it.
/// </summary>
public class CameraTargetPoint : MonoBehaviour
{
    public CinemachineTargetGroup.Target Target = new();

    /// <summary>
    /// A Target left without an object frames this point's own transform.
    /// </summary>
    private void Awake()
    {
        if (Target.Object == null)
        {
            Target.Object = transform;
        }
    }
}
