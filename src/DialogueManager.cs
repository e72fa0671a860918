/*
 * Gives the whole scene one point of access to Yarn dialogue: a main runner plus named runners
 * looked up by key. A runner that is already in a dialogue ignores new start requests and is not
 * interrupted.
 */
using AYellowpaper.SerializedCollections;
using UnityEngine;
using Yarn.Unity;

public class DialogueManager : MonoBehaviour
    {
    public static DialogueManager Instance { get; private set; }

    [field: SerializeField]
    public DialogueRunner MainRunner { get; private set; }

    [field: SerializeField]
    public SerializedDictionary<string, DialogueRunner> Runners { get; private set; } = new();

    void Awake()
    {
        // The first instance to wake becomes Instance, and any later one destroys its whole
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void StartDialogue(string node)
    {
        if(MainRunner.IsDialogueRunning)
        {
            return;
        }        

        MainRunner.StartDialogue(node);
    }

    public void StartDialogue(string node, string runnerKey)
    {
        // An unknown key does nothing: it raises no error and does not fall back to MainRunner.
        if (Runners.TryGetValue(runnerKey, out var runner))
        {
            if (runner.IsDialogueRunning == false)
            {
                runner.StartDialogue(node);
            }
        }
    }

    public bool TryGetRunner(string key, out DialogueRunner runner)
        => Runners.TryGetValue(key, out runner);
}
