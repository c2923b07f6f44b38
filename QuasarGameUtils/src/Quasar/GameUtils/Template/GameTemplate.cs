using Microsoft.Xna.Framework;
using Quasar.Audios;
using Quasar.GUI;
using Quasar.Meshes.Text;

namespace Quasar.GameUtils.Template
{
    /// <summary>
    /// The template of a game's menus and HUD: its sounds, colours, fonts and the panels of its HUD.
    /// The last template made is the game's, whose sounds and fonts the static members give.
    /// </summary>
    public class GameTemplate : Quasar.GUI.Template
    {
        #region Static

        /// <summary>
        /// The size of the part of the screen that every television shows.
        /// </summary>
        public const float GAMESIZEX = 1152;
        /// <summary>
        /// 1152 by 648 is 16:9.
        /// </summary>
        public const float GAMESIZEY = 648;

        /// <summary>
        /// Every constructor sets this, so the static members read the newest template. Before any
        /// template is made, they throw.
        /// </summary>
        private static GameTemplate current;

        public static Quasar.Audio InteractionAudio { get { return current.interactionAudio; } }

        public static Quasar.Audio LayoutCancelAudio { get { return current.cancelAudio; } }

        public static Quasar.Audio MoveAudio { get { return current.moveAudio; } }

        public static Vector3 TitleColor { get { return current.DialogTitleColor; } }

        public static BitmapFont StandardFont { get { return current.Font; } }

        /// <summary>
        /// The borders of the HUD's panels (left, top, right, bottom) and the size of their pattern.
        /// </summary>
        public static float[] Margins { get { return current.HUDRectangleMargins; } }

        #endregion

        #region Fields

        protected string interactAudioName = "MenuSelect";
        protected string selectorAudioName = "MenuMove";

        protected Quasar.Audio interactionAudio;
        protected Quasar.Audio selectorAudio;
        protected Quasar.Audio cancelAudio;
        protected Quasar.Audio moveAudio;

        /// <summary>
        /// Left, top, right, bottom, as Margins returns them. The array itself is shared, so writes
        /// through Margins change the template.
        /// </summary>
        public float[] HUDRectangleMargins = new float[4];
        public float[] HUDRectanglePatternSize = new float[2];

        #endregion

        public Vector3 DialogTitleColor { get; set; }

        public Vector3 DialogTitleColorDisabled { get; set; }

        public GameTemplate()
        {
            current = this;
            // Dialog titles default to white.
            DialogTitleColor = Vector3.One;
        }
    }
}
