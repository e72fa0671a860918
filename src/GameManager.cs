/*
 * Holds the scene's single GameManager, which other scripts reach through Instance to get the
 * player, the spawn controller and the camera target group. It passes target-group changes on to
 * TargetGroupController and loads the good or bad ending scene through the scene transition
 * controller.
 */
using Eflatun.SceneReference;
using Ibis.Scenes;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public SceneReference GoodEndingScene;
    public SceneReference BadEndingScene;

    public static GameManager Instance { get; private set; }

    [field: SerializeField] public TopDownPlayer Player { get; private set; }
    [field: SerializeField] public PlayerSpawnController SpawnController { get; private set; }
    [field: SerializeField] public TargetGroupController TargetGroupController { get; private set; }

    void Awake()
    {
        // The first instance wins and duplicates destroy their GameObject, so Instance stays unset
        // until this Awake has run.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// TargetGroupController skips duplicates, so adding the same point twice leaves a single
    /// entry.
    /// </summary>
    public void AddToTargetGroup(CameraTargetPoint target)
    {
        TargetGroupController.AddToTargetGroup(target);
    }

    public void RemoveFromTargetGroup(CameraTargetPoint target)
    {
        TargetGroupController.RemoveFromTargetGroup(target);
    }

    public void BadEnding()
    {
        SceneTransitionController._Instance.LoadScene(BadEndingScene, false);
    }

    public void GoodEnding()
    {        
        SceneTransitionController._Instance.LoadScene(GoodEndingScene, false);        
    }
}
