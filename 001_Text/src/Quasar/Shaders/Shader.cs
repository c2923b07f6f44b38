namespace Quasar.Shaders
{
    /// <summary>
    /// A shader by name. The renderer draws every mesh with MonoGame's BasicEffect, so a shader only names its look.
    /// </summary>
    public class Shader
    {
        private string name;

        public string Name { get { return name; } }

        public Shader(string name)
        {
            this.name = name;
        }
    }
}
