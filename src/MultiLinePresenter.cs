/*
 * Yarn presenter that sends each line to the LinePresenter registered under the speaking
 * character's name. All child presenters start hidden. A line with no character name, or a name
 * that is not registered, is skipped and finishes at once.
 */
using AYellowpaper.SerializedCollections;
using Ibis;
using System;
using UnityEngine;
using Yarn.Unity;

public class MultiLinePresenter : DialoguePresenterBase
{
    [SerializeField]
    SerializedDictionary<string, LinePresenter> Presenters = new();

    private void Start()
    {
        foreach (var presenter in Presenters.Values)
        {
            presenter.canvasGroup.alpha = 0;
        }
    }

    private void OnValidate()
    {
        foreach (var kvp in Presenters)
        {
            var key = kvp.Key;
            var presenter = kvp.Value;

            if (presenter != null && key.IsNotEmpty())
            {
                // Renames each presenter's GameObject in the editor after its key; for example,
                // key X gives LinePresenter/X.
                presenter.name = $"LinePresenter/{key}";
            }
        }
    }

    /// <summary>
    /// The start and completion handlers are empty, so nothing is shown or hidden at those points.
    /// </summary>
    public override async YarnTask OnDialogueStartedAsync()
    {

    }

    public override async YarnTask OnDialogueCompleteAsync()
    {

    }

    public override async YarnTask RunLineAsync(LocalizedLine line, LineCancellationToken token)
    {
        if (line.CharacterName.IsNotEmpty() && Presenters.TryGetValue(line.CharacterName, out var presenter))
        {
            await presenter.RunLineAsync(line, token);
        }
    }
}
