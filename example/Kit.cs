using UnityEngine;

namespace Example
{
    /// <summary>What a scene file holds, written in code: objects, their components and serialized values.</summary>
    internal static class Kit
    {
        internal static GameObject Obj(string name, Transform parent = null, Vector3? position = null, int layer = 0, string tag = null)
        {
            var go = new GameObject(name) { layer = layer };
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent, false);
            if (position.HasValue) go.transform.position = position.Value;
            return go;
        }

        /// <summary>Adds a component and sets its serialized fields by name, as the inspector would.</summary>
        internal static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T component = go.GetComponent<T>() ?? go.AddComponent<T>();
            foreach (var (field, value) in fields) Host.Set(component, field, value);
            return component;
        }

        /// <summary>Blank placeholder art.</summary>
        internal static Sprite Sprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A silent clip of that length.</summary>
        internal static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        internal static Eflatun.SceneReference.SceneReference Scene(string name)
        {
            var reference = new Eflatun.SceneReference.SceneReference();
            Host.Set(reference, "sceneName", name);
            return reference;
        }
    }
}
