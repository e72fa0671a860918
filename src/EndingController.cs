/*
 * On start, begins the configured dialogue node and plays the configured music track through the
 * audio manager.
 */
using Ibis.Audio;
using UnityEngine;

public class EndingController : MonoBehaviour
{
    public string DialogueNode;
    public string MusicTrack;

    private void Start()
    {
        DialogueManager.Instance.StartDialogue(DialogueNode);
        Ibis.Audio.AudioManager._Instance.PlayMusicAtCurrentTime(MusicTrack);
    }
}
