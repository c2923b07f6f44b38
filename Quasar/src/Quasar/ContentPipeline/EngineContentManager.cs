using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Quasar.ContentPipeline
{
    /// <summary>
    /// The engine's loader: reads the game's data files straight from the content folder,
    /// without the XNA content pipeline.
    /// </summary>
    public class EngineContentManager : ContentManager
    {
        public EngineContentManager(IServiceProvider services, string rootDirectory)
            : base(services, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            // XmlSource is read as plain text from <root>/<assetName>.xml, anew on each call;
            // every other type goes to the base loader.
            if (typeof(T) == typeof(XmlSource))
            {
                return (T)(object)new XmlSource(File.ReadAllText(Path.Combine(RootDirectory, assetName + ".xml")));
            }

            return base.Load<T>(assetName);
        }
    }
}
