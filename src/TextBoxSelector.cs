/*
 * Dialogue presenter that only restyles the text box. For each line it reads metadata tags of the
 * form type:value; for the text box type, it swaps the background and indicator sprites to the
 * entry named by the value. It presents no text and returns at once, lines without a matching tag
 * keep the previous sprites, and dialogue start and end do nothing.
 */
using AYellowpaper.SerializedCollections;
using System;
using Yarn.Unity;
using UnityEngine.UI;
using UnityEngine;

public class TextBoxSelector : DialoguePresenterBase
{
    [Serializable]
    public class TextBoxData
    {
        public Sprite Background;
        public Sprite Indicator;
    }

    private const string TEXTBOX_TYPE = "tbox";

    [SerializeField]
    private SerializedDictionary<string, TextBoxData> TextBoxes = new();

    [SerializeField] private Image TargetBackground;
    [SerializeField] private Image TargetButton;

    public override async YarnTask OnDialogueStartedAsync() { }
    public override async YarnTask OnDialogueCompleteAsync() { }

    public override async YarnTask RunLineAsync(LocalizedLine line, LineCancellationToken token)
    {
        if (line.Metadata != null && line.Metadata.Length != 0)
        {
            foreach (var t in line.Metadata)
            {
                // A tag must split into exactly two parts, so "tbox:red" applies entry "red" while
                // "tbox:red:x" or a tag with no colon is skipped. With several matching tags, the
                // last one wins.
                var parts = t.Split(':', StringSplitOptions.None);

                if (parts.Length == 2)
                {
                    var type = parts[0];
                    var value = parts[1];

                    if (type == TEXTBOX_TYPE)
                    {
                        if (TextBoxes.TryGetValue(value, out var data))
                        {
                            TargetBackground.sprite = data.Background;
                            TargetButton.sprite = data.Indicator;
                        }
                    }
                }
            }
        }
    }
}
