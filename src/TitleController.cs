/*
 * Plays the title music on start. StartGame clears the inventory and restores player data before
 * loading the intro scene, and QuitGame closes the application, which has no effect in the editor.
 */
using Eflatun.SceneReference;
using Ibis.Audio;
using Ibis.Scenes;
using UnityEngine;

public class TitleController : MonoBehaviour
{
    public SceneReference IntroScene;
    public PlayerData PlayerData;

    private void Start()
    {
        Ibis.Audio.AudioManager._Instance.PlayMusic("Inicio");
    }

    public void StartGame()
    {
        InventoryManager.instance.inventory.Clear();
        PlayerData.Restore();
        SceneTransitionController._Instance.LoadScene(IntroScene, false);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
