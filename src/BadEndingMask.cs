/*
 * At start, shows the sprite mapped to the player's active mask, looked up by the enum value's
 * name; with no mask, or no matching key, the image keeps its current sprite.
 */
using AYellowpaper.SerializedCollections;
using UnityEngine;
using UnityEngine.UI;

public class BadEndingMask : MonoBehaviour
{
    public PlayerData PlayerData;
    public Image MaskImage;
    public SerializedDictionary<string, Sprite> Masks = new();

    public void Start()
    {
        if (PlayerData.ActiveMask != MaskType.None)
        {
            if (Masks.TryGetValue(PlayerData.ActiveMask.ToString(), out Sprite mask))
            {
                MaskImage.sprite = mask;
            }
        }
    }
}
