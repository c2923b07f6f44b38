/*
 * Runs the campaign world selection menu. A WorldSelect control is built from the campaign unlock
 * data, with the current world preselected when one is set. Choosing a world stores it in
 * persistent data and moves to LevelSelectSection. In trial mode, any world past index 0 shows a
 * dialog that can start a purchase instead. Cancel from the control or the layout returns to the
 * main screen.
 */
namespace RedInvasionLP.Sections
{
    using Microsoft.Xna.Framework;
    using Quasar;
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Logic.Mode;
    using Quasar.GameUtils.Sections;
    using Quasar.GUI;
    using Quasar.GUI.Controls;
    using Quasar.Input;
    using Quasar.Language;
    using RedInvasionLP.Logic.Mode.Campaign;
    using RedInvasionLP.Template;
    using RedInvasionLP.Template.Controls;
    using System;
    using RedInvasionLP.Logic;

    class WorldSelectSection : GUISection
    {
        public WorldSelectSection()
            : base(ExtendedGameState.WorldSelect, new Layout("", LanguageManager.Texts["WORLDSELECT_TITLE"], ExtendedGameTemplate.Template))
        {
            // The constructor dereferences this cast directly, so campaign persistent data must be
            // active. The event handlers below check for null instead.
            CampaignPersistentGameData campaignPersistentGameData = GameManager.PersistentData as CampaignPersistentGameData;
            WorldSelect control = new WorldSelect(Layout, campaignPersistentGameData.CampaignUnlockData);

            if (campaignPersistentGameData.CurrentWorld != null)
            {
                // Preselects the world stored as current. Without one, the control keeps its
                // default index.
                control.CurrentIndex = campaignPersistentGameData.CurrentWorld.Index;
            }

            control.OnCancel += new Action(ws_OnCancel);
            control.OnSelect += new Action<WorldDefinition>(ws_OnSelect);
            control.OnWrongSelection += new Action<WorldDefinition>(ws_OnWrongSelection);

            Layout.AddControl(control);

            // Bottom instructions panel
            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Accept, LanguageExtender.Translate("OK"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Back, LanguageExtender.Translate("BACK"));
            Layout.AddControl(instructions);

            // Layout events.
            Layout.OnCancel += new Func<Layout, PlayerIndex, bool>(LayoutCancel);
        }

        /// <summary>
        /// Only acts in the trial case. For any other rejected world this handler does nothing.
        /// </summary>
        void ws_OnWrongSelection(WorldDefinition worldDefinition)
        {
            CampaignPersistentGameData campaignPersistentGameData = GameManager.PersistentData as CampaignPersistentGameData;
            if (campaignPersistentGameData != null)
            {
                if (PlatformInterface.Instance.IsTrial && worldDefinition.Index > 0)
                {
                    Layout.ShowDialog(LanguageExtender.Translate("TRIAL_MODE"), LanguageExtender.Translate("NOT_AVAILABLE_IN_TRIAL"), DialogOptions.OK, OnTrialDialog);
                }
            }
        }

        void ws_OnSelect(WorldDefinition worldDefinition)
        {
            CampaignPersistentGameData campaignPersistentGameData = GameManager.PersistentData as CampaignPersistentGameData;
            if (campaignPersistentGameData != null)
            {
                // In trial mode only the world at index 0 can be entered.
                if (PlatformInterface.Instance.IsTrial && worldDefinition.Index > 0)
                {
                    Layout.ShowDialog(LanguageExtender.Translate("TRIAL_MODE"), LanguageExtender.Translate("NOT_AVAILABLE_IN_TRIAL"), DialogOptions.OK, OnTrialDialog);
                }
                else
                {
                    // The world is stored before switching, so the level selection screen opens on
                    // it.
                    campaignPersistentGameData.SetWorld(worldDefinition);
                    BaseGame.Instance.NextGameSection = new LevelSelectSection();
                }
            }
        }

        /// <summary>
        /// A purchase attempt starts only when the dialog result is Yes, on behalf of the player
        /// who answered it.
        /// </summary>
        void OnTrialDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }

        void ws_OnCancel()
        {
            Back();
        }

        /// <summary>
        /// Behaves the same as the control's cancel by going back to the main screen.
        /// </summary>
        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        void Back()
        {
            BaseGame.Instance.GoToMainScreen();
        }

        public override void MainLoop()
        {
            // Presence is set on every loop pass, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.CampaignWorldSelection);
            base.MainLoop();
        }
    }
}
