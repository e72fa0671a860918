// Stand-in for Yarn Spinner 3's DialogueRunner (no Yarn here): runs the lines of a node of its
// YarnProject through every presenter, waiting for all of them before the next line, and raises
// the node and dialogue events. Waits advance with the host's frames (see YarnTask).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        [SerializeField] private YarnProject yarnProject;
        [SerializeField] private List<DialoguePresenterBase> dialoguePresenters = new List<DialoguePresenterBase>();

        public UnityEvent onDialogueStart;
        public UnityEvent onDialogueComplete;
        public UnityEvent<string> onNodeStart;
        public UnityEvent<string> onNodeComplete;

        private int run;
        private bool ending;
        private CancellationTokenSource nextLine;
        private CancellationTokenSource hurryUp;

        public YarnProject YarnProject
        {
            get => yarnProject;
            set => yarnProject = value;
        }

        public List<DialoguePresenterBase> DialoguePresenters => dialoguePresenters;

        public bool IsDialogueRunning { get; private set; }

        private IEnumerable<DialoguePresenterBase> Presenters => dialoguePresenters.Where(p => p != null && p.isActiveAndEnabled);

        private void Update() => YarnTask.Pump.Poll();

        /// <summary>Runs the node; an unknown node or a dialogue already running logs an error and does nothing.</summary>
        public void StartDialogue(string nodeName)
        {
            if (IsDialogueRunning)
            {
                Debug.LogError($"[Yarn] Can't start '{nodeName}': a dialogue is already running", this);
                return;
            }
            if (yarnProject == null || !yarnProject.Nodes.TryGetValue(nodeName ?? "", out List<LocalizedLine> lines))
            {
                Debug.LogError($"[Yarn] No node named '{nodeName}'", this);
                return;
            }
            IsDialogueRunning = true;
            RunAsync(nodeName, lines, ++run);
        }

        /// <summary>Ends the current line's wait: presenters move on to the next line.</summary>
        public void RequestNextLine()
        {
            hurryUp?.Cancel();
            nextLine?.Cancel();
        }

        /// <summary>Ends the dialogue now: the current line is cancelled, presenters complete, dialogue-complete fires.</summary>
        public YarnTask Stop()
        {
            if (!IsDialogueRunning || ending) return YarnTask.CompletedTask;
            run++;
            RequestNextLine();
            return CompleteAsync();
        }

        private async YarnTask RunAsync(string nodeName, List<LocalizedLine> lines, int id)
        {
            try
            {
                onDialogueStart.Invoke();
                await YarnTask.WhenAll(Presenters.Select(p => p.OnDialogueStartedAsync()).ToList());
                if (id != run) return;
                onNodeStart.Invoke(nodeName);
                foreach (LocalizedLine line in lines)
                {
                    nextLine = new CancellationTokenSource();
                    hurryUp = new CancellationTokenSource();
                    var token = new LineCancellationToken { NextLineToken = nextLine.Token, HurryUpToken = hurryUp.Token };
                    await YarnTask.WhenAll(Presenters.Select(p => p.RunLineAsync(line, token)).ToList());
                    if (id != run) return;
                }
                onNodeComplete.Invoke(nodeName);
                if (id != run) return;
                run++;
                await CompleteAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (id == run) IsDialogueRunning = false;
            }
        }

        private async YarnTask CompleteAsync()
        {
            nextLine = null;
            hurryUp = null;
            ending = true;
            try
            {
                await YarnTask.WhenAll(Presenters.Select(p => p.OnDialogueCompleteAsync()).ToList());
            }
            finally
            {
                ending = false;
                IsDialogueRunning = false;
            }
            onDialogueComplete.Invoke();
        }
    }
}
