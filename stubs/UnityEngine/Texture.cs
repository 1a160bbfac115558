// Stand-in for UnityEngine.Texture: the base of textures, with a size.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture()
        {
        }

        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }
}
