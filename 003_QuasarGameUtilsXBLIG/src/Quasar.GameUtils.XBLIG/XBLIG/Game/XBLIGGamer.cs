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

        public Texture2D GetTexture()
        {
            return Texture2D.FromStream(Global.Engine.Device, gamer.GetProfile().GetGamerPicture());
        }

        #region IGamer Members

        public string Gamertag
        {
            get { return gamer.Gamertag; }
        }

        #endregion
    }
}
