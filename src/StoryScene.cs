/*
 * A story beat. Showing it moves its targets into place, gives its camera priority and fires
 * OnShow; hiding it only fires OnHide and leaves targets and camera as they are. Its ID is either
 * its object name or the set line ID.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class StoryScene : MonoBehaviour
{
    public bool UseYarnLineId;
    [ShowIf(nameof(UseYarnLineId))] public string YarnLineId;
    public bool UseCamera;
    [ShowIf(nameof(UseCamera))] public CinemachineCamera Camera;
    public List<MoveTarget> MoveTargets = new();

    [Foldout("Events")] public UnityEvent OnShow;
    [Foldout("Events")] public UnityEvent OnHide;

    /// <summary>
    /// The camera counts only when the toggle is on and a camera is assigned.
    /// </summary>
    private bool HasCamera => UseCamera && Camera != null;

    public string GetID()
    {
        if (!UseYarnLineId)
        {
            return name;
        }
        else
        {
            return YarnLineId;
        }
    }

    public void Show(bool show = true)
    {
        if (show)
        {
            foreach (var target in MoveTargets)
            {
                target.Move();
            }

            if (HasCamera)
            {
                Camera.Prioritize();
            }

            OnShow?.Invoke();
        }
        else
        {
            OnHide?.Invoke();
        }
    }

    [Button("Set Camera Name")]
    public void SetCameraName()
    {
        if (HasCamera)
        {
            // Names the camera after this scene's parent and its own name, for example
            // "Act1/Opening".
            Camera.name = transform.parent.name + "/" + name;
        }
    }
}
