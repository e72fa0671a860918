/*
 * Starts its dialogue node on load. When that same node is reported complete, it loads the target
 * scene; completions of other nodes are ignored.
 */
using Eflatun.SceneReference;
using Ibis.Scenes;
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public SceneReference TargetScene;
    public string DialogueNode;

    private void Start()
    {
        DialogueManager.Instance.StartDialogue(DialogueNode);
    }

    public void OnNodeCompleted(string node)
    {
        if (node == DialogueNode)
        {
            SceneTransitionController._Instance.LoadScene(TargetScene, false);
        }
    }
}
