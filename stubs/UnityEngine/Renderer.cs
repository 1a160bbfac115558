// Stand-in for UnityEngine.Renderer: keeps enabled, the material and the sorting values; draws nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared;
        // The renderer whose material getter made the current instance; a copy made by Instantiate makes its own on first use.
        private WeakReference<Renderer> instancedBy;

        public bool enabled { get; set; } = true;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        internal virtual string DefaultMaterialName => "Default-Material";

        public Material sharedMaterial
        {
            get
            {
                if (shared == null)
                {
                    shared = new Material((Shader)null) { name = DefaultMaterialName };
                }
                return shared;
            }
            set
            {
                shared = value;
                instancedBy = null;
            }
        }

        // Like the engine, the first read of material makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!OwnsMaterial())
                {
                    Material source = sharedMaterial;
                    shared = new Material(source) { name = source.name + " (Instance)" };
                    instancedBy = new WeakReference<Renderer>(this);
                }
                return shared;
            }
            set
            {
                shared = value;
                instancedBy = new WeakReference<Renderer>(this);
            }
        }

        private bool OwnsMaterial()
        {
            Renderer owner;
            return instancedBy != null && instancedBy.TryGetTarget(out owner) && ReferenceEquals(owner, this);
        }
    }
}
