/*
 * Builds the Extras menu section: a group with Settings, Credits and Other Games buttons, plus a
 * strip of OK and Back hints. A cancel from either the group or the layout returns to the main
 * screen. The button handlers switch sections in one of two ways: by section id, or by building a
 * new section object that is given this section's Id. Each main-loop pass also reports the
 * extras-viewing presence.
 */
using System;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GameUtils;
using Quasar.Language;
using RedInvasionLP.Template;
using Quasar.GUI.Controls;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Game;

namespace RedInvasionLP.Sections
{
    class ExtrasSection : GUISection
    {
        public ExtrasSection()
            : base(ExtendedGameState.Extras, new Layout("", LanguageManager.Texts["EXTRAS_TITLE"],ExtendedGameTemplate.Template))
        {
            Group menuGroup = new Group(Layout);
            menuGroup.SetId("MainMenuGroup");
            Layout.AddButton(menuGroup, "Settings", LanguageExtender.Translate("SETTINGS_CAPS"), SettingsButtonClick);
            Layout.AddButton(menuGroup, "Credits", LanguageExtender.Translate("CREDITS_CAPS"), CreditsButtonClick);
            Layout.AddButton(menuGroup, "OtherGames", LanguageExtender.Translate("OTHER_GAMES_CAPS"), OtherGamesButtonClick);
            // Both the group and the layout get cancel handlers, so Back is reached whichever of
            // them receives the cancel input.
            menuGroup.OnCancel += GroupCancel;
            Layout.AddControl(menuGroup);

            ButtonInstructions buttonInstr = new ButtonInstructions(Layout);
            buttonInstr.AddInstructions(InputManager.MenuInputCodes.Interact, LanguageExtender.Translate("OK"));
            buttonInstr.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(buttonInstr);
            Layout.OnCancel += new Func<Layout, PlayerIndex, bool>(LayoutCancel);

        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            Back();
        }

        private void Back()
        {
            BaseGame.Instance.GoToMainScreen();
        }

        /// <summary>
        /// Settings is reached through its section id, while the other buttons construct the next
        /// section object directly.
        /// </summary>
        private void SettingsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Settings;
        }

        public void AwardsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new AwardsListSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public void OtherGamesButtonClick(Button button, PlayerIndex whoPressed)
        {
            // The new section receives this section's Id, as the credits, awards and stats
            // sections do. The antialias pass and the title text are passed straight through.
            BaseGame.Instance.NextGameSection = new Quasar.GameUtils.OtherGames.OtherGamesSection(Id, RedInvasionLPGame.AntialiasPass, "Red Invasion");
        }

        public void CreditsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new CreditsSection(Id, ExtendedGameTemplate.Template);
        }

        public void StatsButtonClick(Button button, PlayerIndex whoPressed)
        {
			BaseGame.Instance.NextGameSection = new StatsSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public override void MainLoop()
        {
            // Presence is set on every pass of the main loop, before the base loop runs, not only
            // once on entry.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.ViewingExtras);
            base.MainLoop();
        }
    }
}
