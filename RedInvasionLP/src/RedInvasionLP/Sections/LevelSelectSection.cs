/*
 * Shows the current world's levels and sends the player on from there. The constructor reads the
 * campaign data to build the grid, preselects the last level if it belongs to this world, and
 * wires the grid's three events to the handlers below. Choosing a level stores it and asks for the
 * Loading section. A refused choice in the trial offers a purchase, and cancel opens a new world
 * select.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Input;
using Quasar.Language;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Template;
using RedInvasionLP.Template.Controls;

namespace RedInvasionLP.Sections
{
    /// <summary>
    /// The levels of the current world in a grid: A plays the chosen level, a locked one is refused
    /// (in the trial with the trial dialog), B goes back to the world select.
    /// </summary>
    class LevelSelectSection : GUISection
    {
        public LevelSelectSection()
            : base(ExtendedGameState.WorldSelect, new Layout("", LanguageManager.Texts["LEVELSELECT_TITLE"], ExtendedGameTemplate.Template))
        {
            // The as-cast gives null if the persistent data is not campaign data, and the next
            // line then throws.
            CampaignPersistentGameData data = GameManager.PersistentData as CampaignPersistentGameData;
            LevelSelect control = new LevelSelect(Layout, data.CurrentWorld, data.CampaignUnlockData);
            // The last level is preselected only if it belongs to the world shown; otherwise the
            // control keeps its own starting index.
            if (data.CurrentLevel != null && data.CurrentWorld.Levels.Contains(data.CurrentLevel))
                control.CurrentIndex = data.CurrentLevel.Index;
            control.OnSelect += OnSelect;
            control.OnWrongSelection += OnWrongSelection;
            control.OnCancel += OnCancel;
            Layout.AddControl(control);

            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Accept, LanguageExtender.Translate("OK"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Back, LanguageExtender.Translate("BACK"));
            Layout.AddControl(instructions);
        }

        void OnSelect(LevelDefinition level)
        {
            (GameManager.PersistentData as CampaignPersistentGameData).SetLevel(level);
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
        }

        /// <summary>
        /// Outside the trial, a refused selection does nothing here.
        /// </summary>
        void OnWrongSelection(LevelDefinition level)
        {
            if (PlatformInterface.Instance.IsTrial)
                Layout.ShowDialog(LanguageExtender.Translate("TRIAL_MODE"), LanguageExtender.Translate("NOT_AVAILABLE_IN_TRIAL"), DialogOptions.Yes_No, OnTrialDialog);
        }

        void OnTrialDialog(DialogResult result, PlayerIndex whoPressed)
        {
            // Only Yes starts a purchase, made for the player who answered the dialog.
            if (result == DialogResult.Yes)
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
        }

        void OnCancel()
        {
            // Going back builds a new WorldSelectSection instead of setting a section id.
            BaseGame.Instance.NextGameSection = new WorldSelectSection();
        }
    }
}
