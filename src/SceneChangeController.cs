/*
 * Writes the target spawn key first, so it is in place before the next scene's objects start, and
 * then loads the target scene.
 */
using Eflatun.SceneReference;
using Ibis.Scenes;
using UnityEngine;

public class SceneChangeController : MonoBehaviour
{
    public SceneReference TargetScene;
    public string TargetSpawnPoint;
    public bool FadeMusicOnLoad;

    public void GoToScene()
    {
        GameManager.Instance.SpawnController.SetSpawnPosition(TargetSpawnPoint);
        SceneTransitionController._Instance.LoadScene(TargetScene, FadeMusicOnLoad);
    }
}
