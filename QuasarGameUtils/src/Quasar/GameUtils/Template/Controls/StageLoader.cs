using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;

namespace Quasar.GameUtils.Template.Controls
{
    /// <summary>
    /// Loads the game's next stage and its section while the loading screen shows, then hands the section on:
    /// at once, or when a player presses A when it needs the player's confirmation.
    /// </summary>
    public class StageLoader : InteractiveControl
    {
        private bool loading;
        private bool loaded;

        public StageLoader(Layout layout)
            : base(layout)
        {
        }

        public override string ControlType { get { return "StageLoader"; } }

        public bool NeedsUserConfirm { get; set; }

        /// <summary>
        /// The section that plays the loaded stage.
        /// </summary>
        public GameSection LoadedSection { get; private set; }

        public bool IsLoaded { get { return loaded; } }

        public event Action LoadFinished;
        public event Action LoadError;
        public event Action OnInteraction;

        /// <summary>
        /// Starts loading; the stage is loaded at the next update, once the loading screen has been drawn.
        /// </summary>
        public void startLoading()
        {
            loading = true;
        }

        /// <summary>
        /// Clicks are never taken; confirmation is polled through InputManager in Update.
        /// </summary>
        public override bool CheckClick(ClickType type, Vector2 position)
        {
            return false;
        }

        public override void Update()
        {
            if (loading)
            {
                // Cleared before loading so a failed load is not retried every frame.
                loading = false;
                try
                {
                    // Runs inside Update and blocks it until done. On failure LoadedSection keeps
                    // its previous value and loaded stays false.
                    LoadedSection = GameManager.LoadStage();
                }
                catch (Exception)
                {
                    if (LoadError != null)
                        LoadError();
                    return;
                }
                loaded = true;
                if (LoadFinished != null)
                    LoadFinished();
            }
            else if (loaded && (!NeedsUserConfirm || InputManager.MenuInteract()))
            {
                // Cleared before raising the event so the section is handed on only once. The
                // handoff comes at the earliest on the update after LoadFinished.
                loaded = false;
                if (OnInteraction != null)
                    OnInteraction();
            }
        }
    }
}
