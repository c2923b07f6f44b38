/*
 * Gives one Shader per name; each is created on first lookup and cached, so later lookups return
 * the same instance.
 */
using System.Collections.Generic;

namespace Quasar.Shaders
{
    /// <summary>
    /// The shaders by name.
    /// </summary>
    public static class ShaderManager
    {
        private static ResourceDictionary<Shader> shaders = new ResourceDictionary<Shader>(name => new Shader(name));

        public static ResourceDictionary<Shader> Shaders { get { return shaders; } }
    }
}
