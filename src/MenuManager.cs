/*
 * Main menu buttons: play loads the "Gameplay" scene through LoadSceneManager, exit quits, and
 * four more buttons each open an external web page. Listeners are added in Awake and removed in
 * OnDestroy. Every button field must be assigned, because Awake dereferences each one without a
 * check.
 */
using TorriVel.Management;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Button playButton;
    [SerializeField] private UnityEngine.UI.Button exitButton;
    [SerializeField] private UnityEngine.UI.Button dravivoButton;
    [SerializeField] private UnityEngine.UI.Button zallalinButton;
    [SerializeField] private UnityEngine.UI.Button meldaraButton;
    [SerializeField] private UnityEngine.UI.Button obnorixButton;

    private void Awake()
    {
        playButton.onClick.AddListener(PlayGame);
        exitButton.onClick.AddListener(ExitGame);
        obnorixButton.onClick.AddListener(OpenObnorixLink);
        dravivoButton.onClick.AddListener(OpenDravivoLink);
        zallalinButton.onClick.AddListener(OpenZallalinLink);
        meldaraButton.onClick.AddListener(OpenMeldaraLink);
    }

    void PlayGame()
    {
        // The name must match a scene the loader can find; loading goes through LoadSceneManager
        // and not directly through SceneManager.
        LoadSceneManager.Instance.LoadScene("Gameplay");
    }

    void ExitGame()
    {
        // In the Unity editor Application.Quit has no effect.
        Application.Quit();
    }

    void OpenObnorixLink()
    {
        // Application.OpenURL hands the address to the platform, which usually opens the default
        // browser.
        Application.OpenURL("https://member-one.example");
    }

    void OpenZallalinLink()
    {
        Application.OpenURL("https://member-two.example");
    }
    
    void OpenDravivoLink()
    {
        Application.OpenURL("https://studio-page.example");
    }

    void OpenMeldaraLink()
    {
        Application.OpenURL("https://member-three.example");
    }

    private void OnDestroy()
    {
        playButton?.onClick.RemoveListener(PlayGame);
        exitButton?.onClick.RemoveListener(ExitGame);
        obnorixButton?.onClick.RemoveListener(OpenObnorixLink);
        dravivoButton.onClick.RemoveListener(OpenDravivoLink);
        zallalinButton.onClick.RemoveListener(OpenZallalinLink);
        meldaraButton.onClick.RemoveListener(OpenMeldaraLink);
    }
}
