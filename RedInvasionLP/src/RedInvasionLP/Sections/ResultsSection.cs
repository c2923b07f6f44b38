/*
 * Shows the mission summary after a stage ends and turns the player's choice into the next
 * section. A StageResults control raises continue, retry and back events. Their handlers play the
 * interaction sound and then set BaseGame.Instance.NextGameSection or NextGameSectionId. Continue
 * steps through the campaign: first the next level in the current world, then the first level of
 * the next world. Each step is gated by trial status and by the medal total, and any blocked step
 * falls back to level select. Button hints are chosen from whether the stage was won.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.GameUtils;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Render;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Mode;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Template.Controls;
using RedInvasionLP.Template;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.Input;
using Quasar.Language;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;

namespace RedInvasionLP.Sections
{
    class ResultsSection : GUISection
    {
        StageResults results;
        public ResultsSection()
            : base(ExtendedGameState.Results, new Layout("", LanguageManager.Texts["MISSION_SUMMARY_TITLE"], ExtendedGameTemplate.Template))
        {
            // The three handlers are subscribed before the control is added to the layout.
            results = new StageResults(Layout);
            results.OnContinue += new Action(results_OnContinue);
            results.OnRetry += new Action(results_OnRetry);
            results.OnBackToMenu += new Action(results_OnBackToMenu);
            Layout.AddControl(results);

            ButtonInstructions buttonsInstructions = new ButtonInstructions(Layout);
            // The current game's stage must be a Stage here: the as-cast gives null otherwise, and
            // WonLevel is read right away.
            var stage = (GameManager.CurrentGame.Stage as Stage);
            // After a win, confirm reads as next mission and resume as retry; after a loss,
            // confirm and resume share the retry hint. Cancel is always mission select.
            if (stage.WonLevel)
            {
                buttonsInstructions.AddInstructions(InputManager.MenuInputCodes.confirm, LanguageExtender.Translate("NEXT_MISSION"));
                buttonsInstructions.AddInstructions(InputManager.MenuInputCodes.resume, LanguageExtender.Translate("RETRY"));
            }
            else
                buttonsInstructions.AddInstructions(InputManager.MenuInputCodes.confirm, InputManager.MenuInputCodes.resume, LanguageExtender.Translate("RETRY"));
            buttonsInstructions.AddInstructions(InputManager.MenuInputCodes.cancel, LanguageExtender.Translate("MISSION_SELECT"));
            Layout.AddControl(buttonsInstructions);
        }

        void results_OnBackToMenu()
        {
            GameTemplate.InteractionAudio.Start();
            // Only campaign mode sets a next section here; in any other mode, back does nothing.
            switch ((GameMode)GameManager.GameMode)
            {
                case GameMode.Campaign:
                    BaseGame.Instance.NextGameSection = new LevelSelectSection();
                    break;
            }
        }

        void results_OnRetry()
        {
            GameTemplate.InteractionAudio.Start();
            // The persistent level choice is left as it is, so Loading replays the same level.
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
        }

        void results_OnContinue()
        {
            GameTemplate.InteractionAudio.Start();
            // Without campaign data the continue handler changes nothing.
            var campaignPersistentData = GameManager.PersistentData as CampaignPersistentGameData;
            var stage = (GameManager.CurrentGame.Stage as Stage);
            if (campaignPersistentData != null)
            {
                if (stage.WonLevel)
                {
                    // With no current world, a win leads nowhere and the section stays as it is.
                    if (campaignPersistentData.CurrentWorld != null)
                    {
                        // Example: a world with 5 levels at level index 3 gives 5 > 4, so level 4
                        // comes next; at index 4, 5 > 5 is false and control moves to the
                        // next-world branch.
                        if (campaignPersistentData.CurrentWorld.Levels.Count > campaignPersistentData.CurrentLevel.Index + 1)
                        {
                            // In trial mode, advancing within a world is replaced by a return to
                            // level select.
                            if (PlatformInterface.Instance.IsTrial)
                            {
                                BaseGame.Instance.NextGameSection = new LevelSelectSection();
                            }
                            else
                            {
                                var nextLevel = campaignPersistentData.CurrentWorld.Levels[campaignPersistentData.CurrentLevel.Index + 1];
                                // The next level loads only when the medal total is at least its
                                // requirement; otherwise the player goes back to level select.
                                if (campaignPersistentData.CampaignUnlockData.TotalMedals >= nextLevel.RequiredMedals)
                                {
                                    campaignPersistentData.SetLevel(nextLevel);
                                    BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
                                }
                                else 
                                    BaseGame.Instance.NextGameSection = new LevelSelectSection();
                            }
                        }
                        else if (WorldDefinitionManager.Worlds.Count > campaignPersistentData.CurrentWorld.Index + 1)
                        {
                            if (PlatformInterface.Instance.IsTrial)
                            {
                                // At the end of a world in trial mode, only a dialog is shown and
                                // no next section is set here; OnTrialDialog handles the answer.
                                Layout.ShowDialog(LanguageExtender.Translate("TRIAL_MODE"), LanguageExtender.Translate("NOT_AVAILABLE_IN_TRIAL"), DialogOptions.Yes_No, OnTrialDialog);
                            }
                            else
                            {
                                var nextWorld = WorldDefinitionManager.Worlds[campaignPersistentData.CurrentWorld.Index + 1];
                                if (campaignPersistentData.CampaignUnlockData.TotalMedals >= nextWorld.RequiredMedals)
                                {
                                    campaignPersistentData.SetWorld(nextWorld);
                                    // SetWorld must run first so that CurrentWorld.Levels[0] reads
                                    // the first level of the new world and not the old one.
                                    campaignPersistentData.SetLevel(campaignPersistentData.CurrentWorld.Levels[0]);
                                    BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
                                }
                                else 
                                    BaseGame.Instance.NextGameSection = new LevelSelectSection();
                            }
                        }
                        else
                            BaseGame.Instance.NextGameSection = new LevelSelectSection();
                    }
                }
                else
                    BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
            }
        }

        private void OnTrialDialog(DialogResult result, PlayerIndex whoPressed)
        {
            // Only Yes starts a purchase, for the player who answered, with this layout; any other
            // answer just closes the dialog.
            if (result == DialogResult.Yes)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }

        public override void MainLoop()
        {
            // Presence is set again on every MainLoop call, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.GoodGame);
            base.MainLoop();
        }
    }
}
