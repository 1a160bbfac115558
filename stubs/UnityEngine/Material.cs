// Stand-in for UnityEngine.Material: keeps its shader and named properties (colors, floats, textures); renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string ColorProperty = "_Color";
        private const string MainTextureProperty = "_MainTex";

        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
            // _Color always starts white here, whatever the shader, whereas Unity takes each
            // property's starting value from the shader's defaults.
            colors[ColorProperty] = Color.white;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                colors[ColorProperty] = Color.white;
                return;
            }
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.colors)
            {
                colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, float> pair in source.floats)
            {
                floats[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Texture> pair in source.textures)
            {
                textures[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Internal here, whereas Unity's Material.shader is public.
        /// </summary>
        internal Shader shader { get; set; }

        /// <summary>
        /// This always reads _Color, whereas Unity's color uses the shader's [MainColor] property
        /// when the shader declares one.
        /// </summary>
        public Color color
        {
            get { return GetColor(ColorProperty); }
            set { SetColor(ColorProperty, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTextureProperty); }
            set { SetTexture(MainTextureProperty, value); }
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }
    }
}
