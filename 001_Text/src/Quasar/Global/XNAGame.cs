namespace Quasar.Global
{
    /// <summary>
    /// The XNA game that hosts the engine.
    /// </summary>
    public class XNAGame : Microsoft.Xna.Framework.Game
    {
    }
}
