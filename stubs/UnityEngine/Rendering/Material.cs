// Stand-in for UnityEngine.Material and Shader (engine stand-in; no Unity here): a material keeps
// its shader and its property values by name; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : default;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float f) ? f : 0f;

        /// <summary>With no shader source here, a material has the properties that were given values.</summary>
        public bool HasProperty(string propertyName) => floats.ContainsKey(propertyName) || colors.ContainsKey(propertyName);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>Any name gives one shared shader of that name (there is no shader list to miss).</summary>
        public static Shader Find(string name)
        {
            if (!loaded.TryGetValue(name, out Shader shader) || !shader) loaded[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}
