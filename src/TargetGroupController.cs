/*
 * Adds camera target points to a Cinemachine target group and removes them again, keeping each
 * point's target in the group at most once.
 */
using System;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;

public class TargetGroupController : MonoBehaviour
{
    [SerializeField]
    CinemachineTargetGroup TargetGroup;

    public void AddToTargetGroup(CameraTargetPoint point)
    {
        if (TargetGroup.Targets.Contains(point.Target) == false)
        {
            TargetGroup.Targets.Add(point.Target);
        }
    }

    public void RemoveFromTargetGroup(CameraTargetPoint point)
    {
        // Removal is guarded the same way, so removing a point that is not in the group does
        // nothing.
        if (TargetGroup.Targets.Contains(point.Target))
        {
            TargetGroup.Targets.Remove(point.Target);
        }
    }
}
