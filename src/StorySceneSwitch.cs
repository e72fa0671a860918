/*
 * Switches story scenes by ID. Editor buttons either add a new scene from the prefab as a child at
 * the world origin, or rebuild the targets from every child scene, inactive ones included.
 */
using Unity.Cinemachine;
using UnityEngine;
using NaughtyAttributes;

public class StorySceneSwitch : SwitchDictionary<StorySceneSwitchItem>
{
    public StoryScene StoryScenePrefab;

    protected override void SwitchItem(StorySceneSwitchItem item, bool state = true)
    {
        item.Switch(state);
    }

    [Button("Add Scene")]
    public void AddStoryScene()
    {
        StoryScene scene = Instantiate(StoryScenePrefab, Vector3.zero, Quaternion.identity, transform);
        // Avoids the "(Clone)" on the name
        var name = scene.name;
        scene.name = name.Substring(0, name.Length - "(Clone)".Length);

        AddSceneToTargets(scene);
    }

    [Button("Find Scenes")]
    public override void FindTargets()
    {
        StoryScene[] scenes = transform.GetComponentsInChildren<StoryScene>(true);
        Targets.Clear();

        foreach (StoryScene scene in scenes)
        {
            AddSceneToTargets(scene);
        }
    }

    private void AddSceneToTargets(StoryScene scene)
    {
        string id = scene.GetID();
        // When two scenes share an ID, the first one found keeps the key and the other is not
        // added.
        if (!Targets.ContainsKey(id))
            Targets.Add(id, new StorySceneSwitchItem(scene));
    }
}
