/*
 * Switch entry that shows or hides its story scene. The scene can be set through the constructor
 * or assigned as a serialized field.
 */
using System;

[Serializable]
public class StorySceneSwitchItem : SwitchDictionaryItemBase
{
    public StoryScene StoryScene;

    public StorySceneSwitchItem()
    {
    }

    public StorySceneSwitchItem(StoryScene scene)
    {
        StoryScene = scene;
    }

    public override void Switch(bool on)
    {
        StoryScene.Show(on);
    }
}
