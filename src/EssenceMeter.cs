/*
 * Drives a HUD meter from static player events while enabled. A mask change swaps the frame and
 * fill sprites and tints both with that mask's color, and an essence update sets the fill amount
 * directly.
 */
using AYellowpaper.SerializedCollections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EssenceMeter : MonoBehaviour
{
    [SerializeField]
    private SerializedDictionary<string, EssenceMeterData> EssenceData = new();
    public Image Mask;
    public Image FillBar;
    public EssenceMeterData DefaultData;

    private void OnMaskChanged(MaskType maskType)
    {
        if (maskType == MaskType.None)
        {
            ApplyData(DefaultData);
        }
        else
        {
            // The indexer needs an entry keyed by the mask type's enum name for every mask other
            // than None.
            var data = EssenceData[maskType.ToString()];
            ApplyData(data);
        }
    }

    private void OnEssenceUpdated(float fillAmount)
    {
        FillBar.fillAmount = fillAmount;
    }

    private void OnEnable()
    {
        // These handlers are removed in OnDisable, so a disabled meter is not left on the static
        // events.
        TopDownPlayer.OnMaskChanged += OnMaskChanged;
        TopDownPlayer.OnEssenceUpdated += OnEssenceUpdated;
    }

    private void OnDisable()
    {
        TopDownPlayer.OnMaskChanged -= OnMaskChanged;
        TopDownPlayer.OnEssenceUpdated -= OnEssenceUpdated;
    }

    private void ApplyData(EssenceMeterData data)
    {
        Mask.sprite = data.Mask;
        Mask.color = data.Color;
        FillBar.sprite = data.FillBar;
        FillBar.color = data.Color;
    }

    [Serializable]
    public class EssenceMeterData
    {
        public Sprite Mask;
        public Sprite FillBar;
        public Color Color = Color.white;
    }
}
