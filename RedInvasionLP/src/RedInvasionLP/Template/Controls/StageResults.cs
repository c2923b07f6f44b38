/*
 * Shows the end-of-stage results screen. StageResults is the input side: it ignores clicks and
 * turns the menu interact, cancel and secondary inputs into continue, back-to-menu and retry
 * events. StageResultsItem draws the screen, built once from the current stage and the campaign's
 * current level. It has a background box, an outcome panel with victory or defeat and three medal
 * slots, and an objectives panel marking the primary goal and both medal thresholds.
 */
using System;

using Microsoft.Xna.Framework;

using Quasar;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Global;

namespace RedInvasionLP.Template.Controls
{
    class StageResults : InteractiveControl
    {
        #region Constants

        public const string Type = "StageResults";

        #endregion

        #region Events

        public event Action OnBackToMenu;
        public event Action OnRetry;
        public event Action OnContinue;

        #endregion

        #region Properties

        public override string ControlType { get { return Type; } }

        #endregion

        public StageResults(Layout layout)
            : base(layout)
        {
        }

        public override bool CheckClick(ClickType type, Vector2 position)
        {
            // Mouse clicks never act on this control; only the menu inputs checked in Update do.
            return false;
        }

        public override void Update()
        {
            // The else-if chain raises at most one event per update, in the priority continue,
            // back to menu, retry, and only when that event has subscribers.
            if (InputManager.MenuInteract())
            {
                if (OnContinue != null)
                    OnContinue();
            }
            else if (InputManager.MenuCancel())
            {
                if (OnBackToMenu != null)
                    OnBackToMenu();
            }
            else if (InputManager.MenuSecondary() && OnRetry != null)
                OnRetry();
        }
    }

    class StageResultsItem : RenderItem
    {
        private StageResults results;

        public StageResultsItem(StageResults results)
        {
            this.results = results;

            // A 706 by 388 panel; a 20-unit border is removed before it is split into a top
            // outcome box and a bottom objectives box.
            Layout2D.LayoutData background = new Layout2D.LayoutData(Vector2.Zero, new Vector2(706, 388));

            Layout2D.LayoutData ld;
            Layout2D.InsideBorderLayout(background, 20, out ld);

            Layout2D.LayoutData top, bottom;
            Layout2D.VerticalFixedFloatLayout(ld, 120, 20, out top, out bottom);

            // The stage is read only here, so later changes to it do not update this panel.
            Stage stage = GameManager.CurrentGame.Stage as Stage;

            HUDRectangle backgroundMesh = new HUDRectangle(background);
            this.addMesh(backgroundMesh);

            HUDDetailRectangle outcomeRec = new HUDDetailRectangle(top);
            this.addMesh(outcomeRec);

            HUDDetailRectangle objectiveRec = new HUDDetailRectangle(bottom);
            this.addMesh(objectiveRec);

            Layout2D.LayoutData innerTop;
            Layout2D.InsideBorderLayout(top, 20, out innerTop);

            BitmapFont small = BitmapFontManager.Fonts["HUD_Small"];
            BitmapFont big = BitmapFontManager.Fonts["HUD_Big"];

            TextMesh outcomeText = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 30);
            outcomeText.Text = "BATTLE_OUTCOME".Translate();
            outcomeText.Offset = innerTop.TopLeft;
            outcomeText.Diffuse = new Vector3(1, 1, 0);
            this.addMesh(outcomeText);

            TextMesh winOrLose = new TextMesh(big, new TextDrawProperties(HorizontalAlignment.Left), 10);
            if (stage.WonLevel)
            {
                winOrLose.Text = "VICTORY".Translate();
                winOrLose.Diffuse = Vector3.UnitY;
            }
            else
            {
                winOrLose.Text = "DEFEAT".Translate();
                winOrLose.Diffuse = Vector3.UnitX;
            }
            // Anchored at the inner top box's bottom-left point and shifted by 0.4 of the big
            // font's line height.
            winOrLose.Offset = innerTop.BottomLeft + new Vector2(0, big.FontInfo.LineHeight * 0.4f);

            CampaignPersistentGameData persistentData = GameManager.PersistentData as CampaignPersistentGameData;
            // A loss earns no medals; a win earns one, plus one for each secondary requirement
            // met. Example: winning with 5 lives against a requirement of 3, and 100 money against
            // 200, gives 2.
            int medals = 0;
            if (stage.WonLevel)
            {
                medals = 1;
                if (stage.Player.Lives >= persistentData.CurrentLevel.LivesMedalRequirement)
                    medals++;
                if (stage.Player.Money >= persistentData.CurrentLevel.MoneyMedalRequirement)
                    medals++;
            }

            TextMesh medalsMesh = new TextMesh(big, new TextDrawProperties(HorizontalAlignment.Center), 4, true);
            // Always three glyphs: the first medals-count use the earned character and the rest
            // the unearned one.
            for (int a = 0; a < 3; a++)
            {
                if (a < medals)
                    medalsMesh.StringBuilder.Append('\u03EB');
                else
                    medalsMesh.StringBuilder.Append('\u03EC');
            }
            // The centre-aligned medal row is anchored at the inner top box's right edge point,
            // shifted by 0.1 line heights.
            medalsMesh.Offset = innerTop.Right + new Vector2(0, big.FontInfo.LineHeight * 0.1f);
            this.addMesh(medalsMesh);

            Layout2D.LayoutData innerBottom;
            Layout2D.InsideBorderLayout(bottom, 20, out innerBottom);

            TextMesh primaryTitle = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 30);
            primaryTitle.Diffuse = new Vector3(1, 1, 0);
            primaryTitle.Offset = innerBottom.TopLeft;
            primaryTitle.Text = "PRIMARY_OBJECTIVE".Translate();
            this.addMesh(primaryTitle);

            TextMesh primaryText = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 30);
            // Each row below the title is offset by a further 0.9 of the small font's line height.
            primaryText.Offset = innerBottom.TopLeft + new Vector2(0, -small.FontInfo.LineHeight * 0.9f);
            // The leading glyph marks the objective as met or not, based on the same win check as
            // the medals.
            primaryText.Text = (stage.WonLevel ? '\u03F7' : '\u03F8') + " " + "PRIMARY_OBJECTIVE_DESC".Translate();
            this.addMesh(primaryText);

            TextMesh secondaryTitle = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 30);
            secondaryTitle.Diffuse = new Vector3(1, 1, 0);
            secondaryTitle.Offset = innerBottom.TopLeft + new Vector2(0, -small.FontInfo.LineHeight * 0.9f * 2);
            secondaryTitle.Text = "SECONDARY_OBJECTIVES".Translate();
            this.addMesh(secondaryTitle);

            TextMesh secondaryText1 = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 30);
            secondaryText1.Offset = innerBottom.TopLeft + new Vector2(0, -small.FontInfo.LineHeight * 0.9f * 3);
            // Uses the same comparison as the medal count, so the mark agrees with the medal
            // awarded; the required number is formatted into the translated text.
            secondaryText1.Text = (stage.Player.Lives >= persistentData.CurrentLevel.LivesMedalRequirement ? '\u03F7' : '\u03F8') + " " + string.Format("SECONDARY_OBJECTIVE_1_{0}".Translate(), persistentData.CurrentLevel.LivesMedalRequirement);
            this.addMesh(secondaryText1);

            TextMesh secondaryText2 = new TextMesh(small, new TextDrawProperties(HorizontalAlignment.Left), 50);
            secondaryText2.Offset = innerBottom.TopLeft + new Vector2(0, -small.FontInfo.LineHeight * 0.9f * 4);
            secondaryText2.Text = (stage.Player.Money >= persistentData.CurrentLevel.MoneyMedalRequirement ? '\u03F7' : '\u03F8') + " " + string.Format("SECONDARY_OBJECTIVE_2_{0}".Translate(), persistentData.CurrentLevel.MoneyMedalRequirement);
            this.addMesh(secondaryText2);

            // The result text is attached last, after all other meshes.
            this.addMesh(winOrLose);
        }
    }
}
