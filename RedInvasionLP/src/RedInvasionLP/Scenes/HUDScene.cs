/*
 * Builds the in-game HUD as a 2D scene holding three items that share the same stage: the main
 * HUD, the end-of-level message and the big warning banner. It also exposes an event that reports
 * the end-of-level action the player chose.
 */
using Quasar;
using Quasar.Scenes;
using Quasar.Elements;
using RedInvasionLP.Items.Game;
using RedInvasionLP.Items.Game.HUD;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Logic;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Quasar.Global;

namespace RedInvasionLP.Scenes
{
    class HUDScene : Scene2D
    {
        public const uint GameEndLingerTime = 4000;

        /// <summary>
        /// The actions passed to OnFinishConfirm subscribers.
        /// </summary>
        public enum EFinishAction
        {
            Retry,
            NextLevel,
            Exit,
        }

        public delegate void FinishConfirmation(EFinishAction action);
        public event FinishConfirmation OnFinishConfirm;

        protected Stage stage;

        public HUDScene(Stage stage)
        {
            this.stage = stage;

            HUDItem main = new HUDItem(stage);
            this.Add(main);

            EndLevelMessageItem endMessage = new EndLevelMessageItem(stage);
            this.Add(endMessage);

            BigMessageItem bigMessage = new BigMessageItem(stage);
            this.Add(bigMessage);
        }

        /// <summary>
        /// Raises OnFinishConfirm only when it has subscribers; with none, the action is dropped.
        /// </summary>
        protected void InvokeFinishConfirm(EFinishAction action)
        {
            if (this.OnFinishConfirm != null)
            {
                this.OnFinishConfirm(action);
            }
        }

        /// <summary>
        /// Passes a confirmed action on to InvokeFinishConfirm.
        /// </summary>
        void OnConfirm(EFinishAction action)
        {
            this.InvokeFinishConfirm(action);
        }

        void RoundDetails_OnRoundDetailsConfirm()
        {
        }

        public Camera StageCamera
        {
            set
            {
            }
        }
    }
}
