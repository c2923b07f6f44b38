using Microsoft.Xna.Framework;

namespace Quasar.Elements
{
    /// <summary>
    /// A light of a scene, placed by its transform; it lights the scene from where it stands towards the centre.
    /// </summary>
    public class Light : Element
    {
        public Vector3 Diffuse { get; set; }
        public Vector3 Specular { get; set; }
        public Vector3 Ambient { get; set; }
        public Vector3 Attenuation { get; set; }

        public Light()
            : this(Vector3.One)
        {
        }

        public Light(Vector3 color)
        {
            Diffuse = color;
            // Ambient is 40% of the colour, so white gives 0.4. Specular and Attenuation stay
            // zero.
            Ambient = color * 0.4f;
        }
    }
}
