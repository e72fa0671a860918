/*
 * Turns its camera's object on or off, and when turning it on also calls Prioritize so it takes
 * over from the other cameras.
 */
using System;
using Unity.Cinemachine;

[Serializable]
public class CameraSwitchItem : SwitchDictionaryItemBase
{
    public CinemachineCamera Camera;

    public override void Switch(bool on)
    {
        Camera.gameObject.SetActive(on);
        if(on)
            Camera.Prioritize();
    }
}
