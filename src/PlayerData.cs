/*
 * Asset for player state: the active mask type and essence, plus a CurrentMask reference that only
 * SetMask and ClearMask can change.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerData", menuName = "GGJ26/PlayerData")]
public class PlayerData : ScriptableObject
{
    public PickupData CurrentMask { get; private set; }

    public MaskType ActiveMask;
    public float Essence = 50;
    public float MaxEssence = 50;

    [Button]
    public void Restore()
    {
        ActiveMask = MaskType.None;
        Essence = MaxEssence;
    }

    public void SetMask(PickupData mask)
    {
        CurrentMask = mask;
    }

    public PickupData GetCurrentMask()
    {
        return CurrentMask;
    }

    public void ClearMask()
    {
        CurrentMask = null;
    }
}
