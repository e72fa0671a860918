// Stand-in for Yarn Spinner 3's DialoguePresenterBase and LinePresenter (no Yarn here). The line
// presenter shows a line in its texts and canvas group, then waits for the runner's
// RequestNextLine (or autoAdvanceDelay seconds when autoAdvance is on) and hides again.
using TMPro;
using UnityEngine;

namespace Yarn.Unity
{
    public abstract class DialoguePresenterBase : MonoBehaviour
    {
        public abstract YarnTask OnDialogueStartedAsync();

        public abstract YarnTask OnDialogueCompleteAsync();

        public abstract YarnTask RunLineAsync(LocalizedLine line, LineCancellationToken token);
    }

    public class LinePresenter : DialoguePresenterBase
    {
        public CanvasGroup canvasGroup;
        public TMP_Text lineText;
        public bool showCharacterNameInLineView = true;
        public TMP_Text characterNameText;
        public bool autoAdvance;
        public float autoAdvanceDelay = 1f;

        private void Update() => YarnTask.Pump.Poll();

        public override YarnTask OnDialogueStartedAsync()
        {
            SetVisible(false);
            return YarnTask.CompletedTask;
        }

        public override YarnTask OnDialogueCompleteAsync()
        {
            SetVisible(false);
            return YarnTask.CompletedTask;
        }

        /// <summary>
        /// The whole text is set at once and HurryUpToken is never read, while Yarn Spinner's
        /// LinePresenter can fade the line in and type it out, and the hurry-up token makes it
        /// finish that sooner.
        /// </summary>
        public override async YarnTask RunLineAsync(LocalizedLine line, LineCancellationToken token)
        {
            if (characterNameText != null) characterNameText.text = line.CharacterName ?? "";
            if (lineText != null)
            {
                bool withName = showCharacterNameInLineView && characterNameText == null;
                lineText.text = withName ? line.Text.Text : line.TextWithoutCharacterName.Text;
            }
            SetVisible(true);
            if (autoAdvance) await YarnTask.Delay((int)(autoAdvanceDelay * 1000f), token.NextLineToken);
            else await YarnTask.WaitUntilCanceled(token.NextLineToken);
            SetVisible(false);
        }

        private void SetVisible(bool visible)
        {
            if (canvasGroup == null) return;
            canvasGroup.alpha = visible ? 1f : 0f;
            canvasGroup.interactable = visible;
            canvasGroup.blocksRaycasts = visible;
        }
    }
}
