/*
 * Switches Cinemachine cameras by key. An editor button collects every child camera, inactive ones
 * included, and renames each to its parent's name, a slash and its own name, which then becomes
 * its key.
 */
using System;
using Unity.Cinemachine;
using NaughtyAttributes;

public class CameraSwitch : SwitchDictionary<CameraSwitchItem>
{
    protected override void SwitchItem(CameraSwitchItem item, bool state = true)
    {
        item.Switch(state);
    }

    [Button("Find Cameras")]
    public override void FindTargets()
    {
        CinemachineCamera[] cameras = transform.GetComponentsInChildren<CinemachineCamera>(true);
        Targets.Clear();

        foreach (CinemachineCamera c in cameras)
        {
            // Strips an earlier prefix so reruns don't stack it: "Room/Cam1" becomes "Cam1" and
            // then "Room/Cam1" again.
            if (c.name.Contains("/"))
            {
                string[] removeFirstPart = c.name.Split('/');
                if (removeFirstPart.Length > 1)
                    c.name = removeFirstPart[1];
            }

            c.name = c.transform.parent.name + "/" + c.name;
            Targets.Add(c.name, new CameraSwitchItem()
            {
                Camera = c
            });
        }
    }
}
