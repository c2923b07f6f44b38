using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;

namespace Quasar.Textures
{
    /// <summary>
    /// The textures by name: Content/Textures/&lt;name&gt;.png when the file is there, else a blank white placeholder.
    /// </summary>
    public static class TextureManager
    {
        private static Texture2D placeholder;
        /// <summary>
        /// This goes through files, so a name here and "Textures/" + name loaded by path give the
        /// same texture.
        /// </summary>
        private static ResourceDictionary<Texture2D> textures = new ResourceDictionary<Texture2D>(name => LoadTexture("Textures/" + name));
        private static ResourceDictionary<Texture2D> files = new ResourceDictionary<Texture2D>(Load);

        public static ResourceDictionary<Texture2D> Textures { get { return textures; } }

        /// <summary>
        /// The 1×1 white texture that stands for missing art.
        /// </summary>
        public static Texture2D Placeholder
        {
            get
            {
                // The placeholder is rebuilt when the device changes, since a texture belongs to
                // the device it was made on.
                if (placeholder == null || placeholder.GraphicsDevice != Engine.Device)
                {
                    placeholder = new Texture2D(Engine.Device, 1, 1);
                    placeholder.SetData(new Color[] { Color.White });
                }
                return placeholder;
            }
        }

        /// <summary>
        /// The texture of the content folder at the path (without extension), loaded once.
        /// </summary>
        public static Texture2D LoadTexture(string path)
        {
            return files[path];
        }

        private static Texture2D Load(string path)
        {
            // The path is relative to the content root: "Textures/wall" becomes
            // <root>/Textures/wall.png.
            string file = Path.Combine(Engine.ContentManager.RootDirectory, path + ".png");
            // The placeholder is cached under this path, so a file added later isn't picked up.
            if (!File.Exists(file))
                return Placeholder;
            // The stream is closed once FromStream has read the whole image.
            using (Stream stream = File.OpenRead(file))
            {
                return Texture2D.FromStream(Engine.Device, stream);
            }
        }

        public static Texture2D LoadTexture(string path, bool mipMaps)
        {
            return LoadTexture(path);
        }
    }
}
