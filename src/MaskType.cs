/*
 * Mask kinds: None, plus water, jump and dark masks.
 */
using UnityEngine;

public enum MaskType
{
    None,
    WaterMask,
    JumpMask,
    DarkMask,
}
