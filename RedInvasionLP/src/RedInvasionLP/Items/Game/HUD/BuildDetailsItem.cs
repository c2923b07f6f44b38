/*
 * Draws the build-mode HUD panel with the selected turret's icon, name and price, plus translated
 * buy and cancel prompts. The constructor builds each mesh once and sizes and places it from the
 * background rectangle, which is five font line heights tall. On each update, DoUpdate shows the
 * panel only while the stage's player is in build mode and passes the selected turret type to
 * SetTurretType. It also plays the layout cancel sound on the update where the panel is hidden.
 * SetTurretType rewrites meshes only when the type changes.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Items;
using Quasar.Input;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Meshes;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Global;
using Quasar.Language;
using Quasar.Items._2D;
using Quasar.GUI;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Logic.Mode;
using RedInvasionLP.Scenes;

namespace RedInvasionLP.Items.Game.HUD
{
    class BuildDetailsItem : Quasar.RenderItem
    {
        HUDRectangle bgMesh;
        HUDDetailRectangle innerBGMesh;
        TextMesh title;
        Sized2DRectangleMesh turretIconMesh;
        TextMesh turretName;
        TextMesh turretCost;
        TextBoxMesh buttonsText;
        Stage stage;
        /// <summary>
        /// Visibility from the previous update, compared in DoUpdate to detect the frame on which
        /// the panel gets hidden.
        /// </summary>
        bool wasVisible = false;

        public Vector2 Size
        {
            get { return bgMesh.Size; }
        }

        /// <summary>
        /// Starts at Count so that the first SetTurretType call with any other type fills in the
        /// name, icon and price.
        /// </summary>
        Turret.TurretTypes turretType = Turret.TurretTypes.Count;
        public void SetTurretType(Turret.TurretTypes type)
        {

            if (turretType != type)
            {
                string turretTitle = Turret.TurretTypeText(type);
                turretName.Text = turretTitle;
                turretIconMesh.Texture = TextureManager.Textures[UpgradeLayout.GetTurretTypeTexturePath(type)];

                // Clearing Length reuses the builder; the price is then written as a number
                // followed by a dollar sign, for example 150$.
                turretCost.StringBuilder.Length = 0;
                turretCost.StringBuilder.AppendNumber(GameGlobals.TurretPrice(type));
                turretCost.StringBuilder.Append('$');
                
            }
            turretType = type;
            
        }

        

        protected override void DoUpdate()
        {
            Visible = stage.Player.State == Player.PlayerStates.BuildMode;
            if (Visible)
            {
                SetTurretType(stage.Player.SelectedTurretType);
            }

            // Fires once on any exit from build mode, because wasVisible is only updated after
            // this check.
            if (!Visible && wasVisible)
            {
                Quasar.GameUtils.Template.GameTemplate.LayoutCancelAudio.Start();
            }
            wasVisible = Visible;

            base.DoUpdate();
        }

        public BuildDetailsItem(Stage stage)
        {
            this.stage = stage;

            var HUDFont = BitmapFontManager.Fonts["HUD_Small"];

            bgMesh = new HUDRectangle(new Vector2(250, 5 * HUDFont.FontInfo.LineHeight), Vector2.Zero);
            addMesh(bgMesh);

            title = new TextMesh(HUDFont, new TextDrawProperties(HorizontalAlignment.Middle), 15);
            title.Text = "BUILD_MODE".Translate();
            title.Offset = new Vector2(0, bgMesh.Size.Y * 0.5f - 20);
            addMesh(title);


            // With a line height of 20, the background is 250 by 100 and this inner box is 230 by
            // 70. Its offset Y is -5, which leaves 10 below it and 20 above for the title.
            innerBGMesh = new HUDDetailRectangle(new Vector2(230, bgMesh.Size.Y - HUDFont.FontInfo.LineHeight - 10));
            innerBGMesh.Offset = new Vector2(0, -bgMesh.Size.Y * 0.5f + 10 + innerBGMesh.Size.Y * 0.5f);
            addMesh(innerBGMesh);
            

            turretIconMesh = new Sized2DRectangleMesh(new Vector2(64), TextureManager.Textures["HUD/Icons/Standard"]);
            // Pins the 64 by 64 icon to the inner box's top-left corner with 5 units of padding.
            turretIconMesh.Offset = innerBGMesh.Offset +
                new Vector2(-innerBGMesh.Size.X * 0.5f + turretIconMesh.Size.X * 0.5f + 5,
                innerBGMesh.Size.Y * 0.5f - turretIconMesh.Size.Y * 0.5f - 5);
            addMesh(turretIconMesh);

            turretName = new TextMesh(HUDFont, new TextDrawProperties(HorizontalAlignment.Left), 15);
            turretName.Offset = new Vector2(turretIconMesh.Size.X * 0.5f + 5, 20) + turretIconMesh.Offset;
            addMesh(turretName);
            
            turretCost = new TextMesh(HUDFont, new TextDrawProperties(HorizontalAlignment.Left), 6, true);
            turretCost.Offset = new Vector2(turretIconMesh.Size.X * 0.5f, -10) + turretIconMesh.Offset;
            addMesh(turretCost);

            turretCost.Diffuse = new Vector3(1f, 0.9f, 0f);


            // Two lines of prompts, aligned right and bottom inside a box as wide as the inner
            // rectangle.
            buttonsText = new TextBoxMesh(HUDFont, new TextBoxDrawProperties(HorizontalAlignment.Right, new Vector2(innerBGMesh.Size.X, HUDFont.FontInfo.LineHeight * 2), 1, VerticalAlignment.Bottom), 30, true);
            buttonsText.Offset = new Vector2(-10, 18 + buttonsText.Size.Y * 0.5f - bgMesh.Size.Y * 0.5f);

            buttonsText.StringBuilder.Append("BUY".Translate());
            buttonsText.StringBuilder.Append(' ');
            buttonsText.StringBuilder.Append('\u03E8');
            buttonsText.StringBuilder.AppendLine();

            buttonsText.StringBuilder.Append("CANCEL".Translate());
            buttonsText.StringBuilder.Append(' ');
            buttonsText.StringBuilder.Append('\u03E9');
            buttonsText.StringBuilder.AppendLine();

            addMesh(buttonsText);
        }

    }
}
