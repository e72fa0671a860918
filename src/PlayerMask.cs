/*
 * Swaps the mask sprite whenever TopDownPlayer raises OnMaskChanged, subscribing while enabled and
 * unsubscribing while disabled.
 */
using AYellowpaper.SerializedCollections;
using UnityEngine;

public class PlayerMask : MonoBehaviour
{
    public SpriteRenderer Mask;

    public SerializedDictionary<string, Sprite> Masks = new SerializedDictionary<string, Sprite>();

    private void OnEnable()
    {
        TopDownPlayer.OnMaskChanged += ShowMask;
    }

    private void OnDisable()
    {
        TopDownPlayer.OnMaskChanged -= ShowMask;
    }

    private void ShowMask(MaskType maskType)
    {
        // Sprites are keyed by the enum's name as text, so a mask type with no entry leaves the
        // current sprite unchanged.
        if(Masks.TryGetValue(maskType.ToString(), out  Sprite mask))
        {
            Mask.sprite = mask;
        }
    }

    public void SetSpriteOrder(bool inFront)
    {
        // Order 5 draws the mask in front and -5 draws it behind.
        Mask.sortingOrder = inFront ? 5 : -5;
    }
}
