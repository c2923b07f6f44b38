/*
 * Wraps an XNA Gamer as the engine's IGamer, passing the gamertag straight through and turning the
 * profile picture into a texture on request.
 */
using System.IO;
using Quasar.GameUtils.Game;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.GameUtils.XBLIG.Game
{
    public class XBLIGGamer : IGamer
    {
        Gamer gamer;

        public Gamer Gamer { get { return gamer; } }

        public XBLIGGamer(Gamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// Builds a new Texture2D on the engine device on every call and does not keep it. The
        /// profile and picture stream are disposed as soon as the texture has been read.
        /// </summary>
        public Texture2D GetTexture()
        {
            using (GamerProfile profile = gamer.GetProfile())
            using (Stream picture = profile.GetGamerPicture())
                return Texture2D.FromStream(Global.Engine.Device, picture);
        }

        #region IGamer Members

        public string Gamertag
        {
            get { return gamer.Gamertag; }
        }

        #endregion
    }
}
