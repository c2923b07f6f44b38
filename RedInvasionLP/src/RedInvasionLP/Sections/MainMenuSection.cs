/*
 * Builds the main menu as a group of buttons plus a confirm-button hint, and sends each button to
 * a handler that switches section, prompts to exit or starts a purchase. Starting a game runs as a
 * chain. The pressing player must be signed in, then must have a connected storage device. If they
 * have none, it is asked for and the chain resumes in OnCampaignModeStorageSelected. Only then is
 * a campaign setup installed and world selection queued. Trial mode adds an Unlock button and an
 * extra exit dialog, and each MainLoop pass removes that button once the platform stops reporting
 * a trial.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.Global;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.GameUtils.Sections;
using Quasar.Language;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Player;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Template;

namespace RedInvasionLP.Sections
{
    class MainMenuSection : GUISection
    {
        #region Fields
        /// <summary>
        /// Path of the trial-only button, made of the group id set in the constructor and the
        /// button id; CheckPurchaseButton looks the button up by it.
        /// </summary>
        const string UnlockButton = "MainMenuGroup/Unlock";
        /// <summary>
        /// True means there is no Unlock button left to remove. It starts true and becomes false
        /// only when the constructor adds the button in trial mode, so the removal check does real
        /// work only while a trial button exists.
        /// </summary>
        bool purchaseButtonRemoved = true;
        #endregion

        #region Constructor
        public MainMenuSection()
            : base(ExtendedGameState.Main, new Layout("", Quasar.Language.LanguageManager.Texts["MAIN_MENU"],ExtendedGameTemplate.Template))
        {
            // The menu starts with no player index bound in InputManager. Handlers that leave the
            // menu bind the pressing player with SetIndex, and a failed storage prompt clears the
            // binding again.
            InputManager.ClearIndices();

            Group group = new Group(Layout);
            group.SetId("MainMenuGroup");
            #region Buttons

            Layout.AddButton(group, "PlayGame", LanguageExtender.Translate("START_GAME"), StartGameButtonClick);

            // The Unlock button goes only into a trial menu, between PlayGame and HowToPlay, and
            // the flag marks it for removal once the game is bought.
            if (PlatformInterface.Instance.IsTrial)
            {
                Layout.AddButton(group, "Unlock", LanguageExtender.Translate("UNLOCK_FULL"), PurchaseButtonClick);
                purchaseButtonRemoved = false;
            }
            Layout.AddButton(group, "HowToPlay", LanguageExtender.Translate("HOW_TO_PLAY_CAPS"), HowToPlayButtonClick);
            Layout.AddButton(group, "Extras", LanguageExtender.Translate("EXTRAS_CAPS"), ExtrasButtonClick);
            Layout.AddButton(group, "Exit", LanguageExtender.Translate("EXIT_CAPS"), ExitButtonClick);
            #endregion

            Layout.AddControl(group);

            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Start, LanguageExtender.Translate("OK_CAPS"));
            Layout.AddControl(instructions);

            // Cancel on the menu leads to the same exit prompt as the Exit button.
            Layout.OnCancel += OnCancel;
        }
        /// <summary>
        /// Buys for the player who answered the dialog; any result other than Accept does nothing.
        /// </summary>
        void OnPurchaseDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Accept)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }
        #endregion

        #region InitSection
        public override void InitSection()
        {
            // GameManager is reset before the base initialization each time this section is
            // initialized.
            GameManager.Clear();
            base.InitSection();
        }

        bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
            return true;
        }

        private void ExitButtonClick(Button button, PlayerIndex whoPressed)
        {
            PromptExit(whoPressed);
        }

        private void PromptExit(PlayerIndex whoPressed)
        {
            // A trial first shows an Accept-only notice. OnTrialExitDialog then opens the same
            // Accept/Cancel exit prompt, whatever the result, which a full game shows straight
            // away.
            if (PlatformInterface.Instance.IsTrial)
            {
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["TRIAL_EXIT_PROMPT"],
                    DialogOptions.Accept, OnTrialExitDialog);
            }
            else
            {
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"],
                    DialogOptions.Accept | DialogOptions.Cancel, OnExitDialog);
            }
        }

        private void OnTrialExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"],
                    DialogOptions.Accept | DialogOptions.Cancel, OnExitDialog);
        }
        #endregion

        #region EventHandlers

        private void HowToPlayButtonClick(Button button, PlayerIndex whoPressed)
        {
            InputManager.SetIndex(whoPressed);
            (Engine.Game as BaseGame).NextGameSection = new HowToPlaySection(Id, ExtendedGameTemplate.Template);
        }

        private void ExtrasButtonClick(Button button, PlayerIndex whoPressed)
        {
            InputManager.SetIndex(whoPressed);
            (Engine.Game as BaseGame).NextGameSectionId = ExtendedGameState.Extras;
        }

        private void OnExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            // Only Accept ends the game; any other result leaves the menu as it is.
            if (result == DialogResult.Accept)
            {
                (Engine.Game as BaseGame).FinishGame();
            }
        }

        void StartGameButtonClick(Button button, PlayerIndex whoPressed)
        {
            PrepareCampaignMode(whoPressed);
        }

        private void PrepareCampaignMode(PlayerIndex whoPressed)
        {
            // A player who is not signed in gets the sign-in UI and the start is dropped, so they
            // must press Start again afterwards.
            if (!Quasar.GameUtils.Player.Player.IsSignedIn(whoPressed))
            {
                PlatformInterface.Instance.ShowSignIn(1, false);
                return;
            }
            
            InputManager.SetIndex(whoPressed);
            // Null is tested before IsConnected, so a player with no device at all is sent to the
            // storage prompt instead of causing a null dereference.
            if (BaseGame.PlayerStorageDevice(whoPressed) == null ||
                !BaseGame.PlayerStorageDevice(whoPressed).IsConnected)
            {
                // If the prompt is shown, the start continues in OnCampaignModeStorageSelected. If
                // it cannot be shown, the index bound just above is cleared and nothing starts.
                if (!BaseGame.Instance.AskForStorageDevice(whoPressed, OnCampaignModeStorageSelected))
                {
                    InputManager.ClearIndices();
                }
                else
                {
                    return;
                }
            }
            else
            {
                StartCampaignMode(whoPressed);
            }
        }

        private void OnCampaignModeStorageSelected(StorageDevice sd, PlayerIndex playerIndex)
        {
            // A cancelled or disconnected choice only shows a warning; the player has to press
            // Start again to retry.
            if (sd == null || !sd.IsConnected)
            {
                Layout.ShowMessage(LanguageExtender.Translate("WARNING"), LanguageExtender.Translate("STORAGE_DEVICE_NOT_SELECTED"));
                return;
            }
            StartCampaignMode(playerIndex);
        }

        private void StartCampaignMode(PlayerIndex playerIndex)
        {
            // Installs a campaign setup tied to the pressing player, starts the game from it and
            // then queues the world selection section.
            CampaignGameSetup setup = new CampaignGameSetup(playerIndex);
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            BaseGame.Instance.NextGameSection = new WorldSelectSection();
        }

        #region Checkers
        private void CheckPurchaseButton()
        {
            // Called every frame, but it acts only once after a purchase turns IsTrial false. It
            // removes the button if it is still present and sets the flag so later frames skip the
            // lookup.
            if (!purchaseButtonRemoved && !PlatformInterface.Instance.IsTrial)
            {
                Control c = Layout.GetControl(UnlockButton);
                if (c != null)
                {
                    Layout.Remove(UnlockButton);
                }

                purchaseButtonRemoved = true;
            }
        }
        #endregion

        public void PurchaseButtonClick(Button button, PlayerIndex whoPressed)
        {
            PlatformInterface.Instance.TryBuy(whoPressed, Layout);
        }
        #endregion

        #region MainLoop
        public override void MainLoop()
        {
            // Presence and the purchase check run before base.MainLoop, so the button is already
            // gone when the base loop of the same frame runs.
            Player.SetPresence(GamerPresenceMode.InMenu);
            CheckPurchaseButton();
            base.MainLoop();
        }
        #endregion
    }
}
