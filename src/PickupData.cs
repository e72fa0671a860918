/*
 * Asset that describes one collectible item. Inventory.HasItem matches on ItemName, and the
 * inspector shows MaskType only when IsMask is set.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "PickupData", menuName = "Scriptable Objects/PickupData")]
public class PickupData : ScriptableObject
{
    public int ItemId;
    public string ItemName;
    public string ItemDescription;
    public Sprite ItemIcon;
    public bool IsMask;

    [ShowIf("IsMask")]
    public MaskType MaskType;

}
