/*
 * Builds and refreshes a HUD panel for one turret. The panel shows an icon, a name, a five-slot
 * rating, a three-column table of skill labels, current values and next-level values, and a block
 * of action lines. The constructor creates all nine meshes once and sizes the background from the
 * HUD_Small font's line height. It places each later mesh by an offset computed from meshes made
 * before it, so their creation order matters. SetTurret then reuses those meshes, clearing and
 * rewriting their string builders from the turret's type, upgrade level and the GameGlobals
 * attribute and price lookups.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.GameUtils.Meshes;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using RedInvasionLP.Logic;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Scenes;

namespace RedInvasionLP.Items.Game.HUD
{
    /// <summary>
    /// Render item whose visuals are all meshes registered through addMesh in the constructor.
    /// Every content change after construction goes through SetTurret.
    /// </summary>
    class TurretDetailsItem : RenderItem
    {
        #region bindings
        
        /// <summary>
        /// Outer size of the panel, taken from the background rectangle. With a line height of 20
        /// it is 300 by 150, because the height is 50 + 5 * 20.
        /// </summary>
        public Vector2 Size { get { return this.bgMesh.Size; } }

        #endregion

        #region fields

        /// <summary>
        /// Outer background; its size and zero offset are the reference that the other offsets are
        /// measured against.
        /// </summary>
        HUDRectangle bgMesh;
        /// <summary>
        /// Inner panel behind the skill table; the three skill columns are positioned from its
        /// offset.
        /// </summary>
        HUDDetailRectangle innerBGMesh;
        /// <summary>
        /// Icon whose texture SetTurret swaps when the turret type changes.
        /// </summary>
        Sized2DRectangleMesh turretIconMesh;
        TextMesh turretName;
        /// <summary>
        /// Row of five rating characters, rebuilt on each SetTurret call.
        /// </summary>
        TextMesh turretRating;

        /// <summary>
        /// Left column of translated skill labels; the value columns are placed to its right.
        /// </summary>
        TextBoxMesh turretSkillName;
        TextBoxMesh turretSkillValue;
        /// <summary>
        /// Green column holding next-level values, written only when the turret can take an
        /// upgrade.
        /// </summary>
        TextBoxMesh turretSkillUpdatedValue;
        /// <summary>
        /// Action lines at the bottom of the panel, for example upgrade, harvest, progress and
        /// sell.
        /// </summary>
        TextBoxMesh buttonsText;

        /// <summary>
        /// Last turret passed to SetTurret; null until the first call, which forces the name and
        /// icon to be set.
        /// </summary>
        RedInvasionLP.Logic.Stage.Turret turret;
        #endregion

        /// <summary>
        /// Create a new turret details item
        /// </summary>
        public TurretDetailsItem()
            : base()
        {
            // One font is shared by every text mesh, and the background height below depends on
            // its LineHeight, so a taller font makes a taller panel.
            BitmapFont font = BitmapFontManager.Fonts["HUD_Small"];

            // Width is fixed at 300 and height is 50 plus five text lines. The zero offset makes
            // this the panel's center, which is why the later offsets use plus or minus half of
            // Size.
            this.bgMesh = new HUDRectangle(new Vector2(300, 50 + 5 * font.FontInfo.LineHeight), Vector2.Zero);
            this.addMesh(this.bgMesh);

            // Inner panel is 20 narrower than the background, leaving 10 each side, and 86
            // shorter. With a line height of 20 it is 280 by 64.
            this.innerBGMesh = new HUDDetailRectangle(new Vector2(this.bgMesh.Size.X - 20, this.bgMesh.Size.Y - 86));
            // Puts the inner panel's edge 10 units in from the background edge at -Size.Y / 2.
            // With a line height of 20: -75 + 10 + 32 = -33.
            this.innerBGMesh.Offset = new Vector2(0, -this.bgMesh.Size.Y * 0.5f + 10 + this.innerBGMesh.Size.Y * 0.5f);
            this.addMesh(this.innerBGMesh);

            // 64 by 64 icon starting with the Standard texture; SetTurret replaces the texture on
            // its first call.
            this.turretIconMesh = new Sized2DRectangleMesh(new Vector2(64), TextureManager.Textures["HUD/Icons/Standard"]);
            // Puts the icon 10 in from the left edge and 40 in from the +Y edge. With width 300
            // and height 150, x = -150 + 10 + 32 = -108 and y = 75 - 40 = 35.
            this.turretIconMesh.Offset = new Vector2(-this.bgMesh.Size.X * 0.5f + 10 + this.turretIconMesh.Size.X * 0.5f, this.bgMesh.Size.Y * 0.5f - 40);
            this.addMesh(this.turretIconMesh);

            this.turretName = new TextMesh(font,
                new TextDrawProperties(HorizontalAlignment.Left), 15, false);
            // Name sits 5 past the icon's right edge and 20 along Y from the icon's center. With
            // the icon at (-108, 35) this gives (-71, 55).
            this.turretName.Offset = new Vector2(this.turretIconMesh.Size.X * 0.5f + 5, 20) + this.turretIconMesh.Offset;
            this.addMesh(this.turretName);

            this.turretRating = new TextMesh(font,
                new TextDrawProperties(HorizontalAlignment.Left), 6, true);

            // Rating also starts at the icon's right edge, but it is shifted 10 the other way on Y
            // so it lies on the far side of the center from the name.
            this.turretRating.Offset = new Vector2(this.turretIconMesh.Size.X * 0.5f, -10) + this.turretIconMesh.Offset;
            this.addMesh(this.turretRating);

            // Box as wide as the inner panel and two lines tall, matching the at most two lines
            // SetTurret writes: a status line and a sell line.
            this.buttonsText = new TextBoxMesh(font,
                new TextBoxDrawProperties(HorizontalAlignment.Center, 
                    new Vector2(this.innerBGMesh.Size.X, font.FontInfo.LineHeight * 2), 
                    1, VerticalAlignment.Bottom, Vector2.Zero), 
                    50, true);
            // Reads buttonsText.Size, so it must run after the mesh exists. It places the box 18
            // units in from the background edge at -Size.Y / 2.
            this.buttonsText.Offset = new Vector2(-10, 18 + this.buttonsText.Size.Y * 0.5f - this.bgMesh.Size.Y * 0.5f);
            // Characters 1000 and 1001 are appended as raw font character codes after the labels.
            // SetTurret clears this builder, so these two lines show only before its first call.
            this.buttonsText.StringBuilder.AppendLine("UPGRADE " + (char)1000);
            this.buttonsText.StringBuilder.Append("SELL " + (char)1001);
            this.addMesh(this.buttonsText);

            // Label column is half the width of the buttons box and as tall as the inner panel;
            // its rows have line spacing 0.9.
            this.turretSkillName = new TextBoxMesh(font,
                new TextBoxDrawProperties(HorizontalAlignment.Center, 
                    new Vector2(this.buttonsText.Size.X * 0.5f, this.innerBGMesh.Size.Y), 
                    0.9f, VerticalAlignment.Top, Vector2.Zero), 
                    60, true);
            // SetTurret clears this builder and writes labels for the turret's type, so these
            // three rows are only the initial content.
            this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
            this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
            this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("SPEED"));
            // Puts the label column's right edge 18 left of the inner panel's center and lowers it
            // 10 on Y. The column center is the inner center minus half the column width minus 18.
            this.turretSkillName.Offset = this.innerBGMesh.Offset + new Vector2(-this.turretSkillName.Size.X * 0.5f - 18, -10);
            this.addMesh(this.turretSkillName);

            // Current-value column is a quarter of the buttons box width.
            this.turretSkillValue = new TextBoxMesh(font,
                new TextBoxDrawProperties(HorizontalAlignment.Center,
                    new Vector2(this.buttonsText.Size.X * 0.25f, this.innerBGMesh.Size.Y),
                    0.9f, VerticalAlignment.Top, Vector2.Zero),
                    60, true);
            this.turretSkillValue.StringBuilder.AppendLine("30");
            this.turretSkillValue.StringBuilder.AppendLine("100");
            this.turretSkillValue.StringBuilder.AppendLine("15");
            // Placed from the label column's final offset, so it must come after that offset is
            // set. The value column's left edge starts 5 before the label column's right edge
            // ends.
            this.turretSkillValue.Offset = this.turretSkillName.Offset + new Vector2(this.turretSkillName.Size.X * 0.5f + 
                this.turretSkillValue.Size.X * 0.5f - 5, 0);
            this.addMesh(this.turretSkillValue);

            // Next-level column is 0.3 of the buttons width and left-aligned, so each "> n" entry
            // starts at the column edge. The three column widths add up to 1.05 of the buttons
            // width.
            this.turretSkillUpdatedValue = new TextBoxMesh(font,
                new TextBoxDrawProperties(HorizontalAlignment.Left,
                    new Vector2(this.buttonsText.Size.X * 0.3f, this.innerBGMesh.Size.Y),
                    0.9f, VerticalAlignment.Top, Vector2.Zero),
                    60, true);
            // Green tint applies to the whole box, so every next-level row is drawn in that color.
            this.turretSkillUpdatedValue.Diffuse = new Vector3(0.4f, 0.9f, 0.4f);

            this.turretSkillUpdatedValue.StringBuilder.AppendLine(">35");
            this.turretSkillUpdatedValue.StringBuilder.AppendLine(">105");
            this.turretSkillUpdatedValue.StringBuilder.AppendLine(">20");
            // Leaves a 5-unit gap between the value column's right edge and this column's left
            // edge.
            this.turretSkillUpdatedValue.Offset = this.turretSkillValue.Offset + new Vector2(this.turretSkillValue.Size.X * 0.5f +
                this.turretSkillUpdatedValue.Size.X * 0.5f + 5, 0);
            this.addMesh(this.turretSkillUpdatedValue);
        }

        /// <summary>
        /// Rebuilds the rating, skill table and action lines from the turret's current state, and
        /// can be called again whenever that state changes. t must not be null, because its
        /// TurretType is read right away.
        /// </summary>
        public void SetTurret(Turret t)
        {
            // On the first call the field is null, so the name and icon are always set. After
            // that, calls for a turret of the same type skip the text and texture lookup.
            if (this.turret == null || this.turret.TurretType != t.TurretType)
            {
                String turretType = Turret.TurretTypeText(t.TurretType);
                this.turretName.Text = turretType;
                this.turretIconMesh.Texture = TextureManager.Textures[UpgradeLayout.GetTurretTypeTexturePath(t.TurretType)];
            }
            // Must be stored before the attribute lookups below, because they read this.turret and
            // not t.
            this.turret = t;

            // Setting Length to 0 empties the builder so the new rating replaces the old one
            // instead of adding to it.
            this.turretRating.StringBuilder.Length = 0;

            // Five slots, i from 0 to 4. Each slot below the level gets character 1012 and the
            // others get 1013. Level 2 gives 1012, 1012, 1013, 1013, 1013; level 0 gives five
            // 1013s; level 5 or more gives five 1012s.
            int level = (int)t.UpgradeLevel;
            for (int i = 0; i <= 4; i++)
            {
                if (level > 0 && i < level)
                    this.turretRating.StringBuilder.Append((char)1012);
                else
                    this.turretRating.StringBuilder.Append((char)1013);
            }
            
            // Attributes for the current type and level feed the middle column.
            var turretAttr = RedInvasionLP.Logic.GameGlobals.GetTurretAttributes(turret.TurretType, turret.UpgradeLevel);
            // The next level is capped at 5. At level 5 this asks for level 5 again, so the
            // next-level values equal the current ones, though they are shown only when
            // CanApplyUpgrades is true.
            var nextTurretAttr = RedInvasionLP.Logic.GameGlobals.GetTurretAttributes(turret.TurretType, 
                (Turret.TurretUpgradeLevel)Math.Min((int)turret.UpgradeLevel + 1, 5));

            // All three columns are emptied together. A type without a case in the switch
            // therefore shows an empty table rather than stale rows.
            this.turretSkillValue.StringBuilder.Length = 0;
            this.turretSkillName.StringBuilder.Length = 0;
            this.turretSkillUpdatedValue.StringBuilder.Length = 0;

            // Each case writes as many label lines as value lines so the rows line up across
            // columns. The green column is filled only when CanApplyUpgrades is true and is left
            // blank otherwise.
            switch (turret.TurretType)
            {
                // Third row shows SplashRange under the SPLASH label.
                case Turret.TurretTypes.AntiAir:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("SPLASH"));

                    // Each number is followed by its own AppendLine, matching the AppendLine calls
                    // used for the labels.
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.SplashRange);
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        // The "> " prefix marks each next-level value; the same attribute order
                        // keeps it on the row of its label.
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.SplashRange);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;

                // Third row is ArmoredDamage times 100 with a percent sign under CRITICAL, so a
                // fraction of 0.35 is written as 35 followed by %.
                case Turret.TurretTypes.Flak:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("CRITICAL"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.ArmoredDamage * 100);
                    this.turretSkillValue.StringBuilder.Append('%');
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.ArmoredDamage * 100);
                        this.turretSkillUpdatedValue.StringBuilder.Append('%');
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Like Flak, but the CRITICAL row uses LightDamage times 100 instead of
                // ArmoredDamage.
                case Turret.TurretTypes.Standard:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("CRITICAL"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.LightDamage * 100);
                    this.turretSkillValue.StringBuilder.Append('%');
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.LightDamage * 100);
                        this.turretSkillUpdatedValue.StringBuilder.Append('%');
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Same three rows as AntiAir: damage, range and splash range.
                case Turret.TurretTypes.Artillery:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("SPLASH"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.SplashRange);
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.SplashRange);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Same layout as AntiAir and Artillery.
                case Turret.TurretTypes.Cannon:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("SPLASH"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.SplashRange);
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.SplashRange);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Same rows as Flak, using ArmoredDamage scaled to a percentage.
                case Turret.TurretTypes.Bazooka:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("CRITICAL"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.ArmoredDamage * 100);
                    this.turretSkillValue.StringBuilder.Append('%');
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.ArmoredDamage * 100);
                        this.turretSkillUpdatedValue.StringBuilder.Append('%');
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Shows a single range row and never writes the next-level column, even when an
                // upgrade is available.
                case Turret.TurretTypes.Energy:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    break;
                // Single range row with no next-level column. Radar also gets no upgrade or XP
                // action line below.
                case Turret.TurretTypes.Radar:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    break;
                // Shows the fixed text +25% rather than a value from turretAttr, so it does not
                // change with the upgrade level.
                case Turret.TurretTypes.Amplifier:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("POWER"));
                    this.turretSkillValue.StringBuilder.Append("+");
                    this.turretSkillValue.StringBuilder.AppendNumber(25f);
                    this.turretSkillValue.StringBuilder.Append("%");
                    this.turretSkillValue.StringBuilder.AppendLine();
                    break;
                // The POWER row shows Damage, and the REFRESH row shows ShotInterval, the third
                // attribute after Range.
                case Turret.TurretTypes.Freeze:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("POWER"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("REFRESH"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.ShotInterval);
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.ShotInterval);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
                // Same rows as Standard, with LightDamage scaled to a percentage under CRITICAL.
                case Turret.TurretTypes.Gatling:
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("DAMAGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("RANGE"));
                    this.turretSkillName.StringBuilder.AppendLine(LanguageExtender.Translate("CRITICAL"));

                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Damage);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.Range);
                    this.turretSkillValue.StringBuilder.AppendLine();
                    this.turretSkillValue.StringBuilder.AppendNumber(turretAttr.LightDamage * 100);
                    this.turretSkillValue.StringBuilder.Append('%');
                    this.turretSkillValue.StringBuilder.AppendLine();

                    if (turret.CanApplyUpgrades)
                    {
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Damage);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.Range);
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                        this.turretSkillUpdatedValue.StringBuilder.Append("> ");
                        this.turretSkillUpdatedValue.StringBuilder.AppendNumber(nextTurretAttr.LightDamage * 100);
                        this.turretSkillUpdatedValue.StringBuilder.Append('%');
                        this.turretSkillUpdatedValue.StringBuilder.AppendLine();
                    }
                    break;
            }

            // Rebuilds the action lines: at most one status line, harvest, progress, upgrade or
            // XP, and then the sell line.
            this.buttonsText.StringBuilder.Length = 0;
            // The solar plant check comes before the type check, so a solar plant shows harvest
            // information whatever its TurretType.
            if (turret.IsSolarPlant)
            {
                // Once resources can be gathered, the line shows the HARVEST label followed by
                // character 1000.
                if (turret.GatherableResources > 0)
                {
                    this.buttonsText.StringBuilder.Append(LanguageExtender.Translate("HARVEST"));
                    this.buttonsText.StringBuilder.Append(' ');
                    this.buttonsText.StringBuilder.Append((char)1000);
                    this.buttonsText.StringBuilder.AppendLine();
                }
                else
                {
                    // Divided by 100 and then multiplied back by 100, so an AvailableResources of
                    // 42 becomes 0.42 and is printed as 42.
                    float harvestProgress = turret.AvailableResources / 100f;
                    this.buttonsText.StringBuilder.AppendNumber(harvestProgress * 100);
                    this.buttonsText.StringBuilder.Append("% ");
                    this.buttonsText.StringBuilder.AppendLine(LanguageExtender.Translate("PROGRESS"));
                }
            }
            else if(turret.TurretType != Turret.TurretTypes.Radar &&
                turret.TurretType != Turret.TurretTypes.Amplifier)
            {
                // Radar and Amplifier turrets that are not solar plants skip this block and get no
                // status line. Other turrets show either an upgrade offer or XP progress.
                if (turret.CanApplyUpgrades)
                {
                    this.buttonsText.StringBuilder.Append(LanguageExtender.Translate("UPGRADE"));
                    this.buttonsText.StringBuilder.Append(" (");
                    // The price is looked up with the current upgrade level, not the next one.
                    this.buttonsText.StringBuilder.AppendNumber(GameGlobals.UpgradePrice(turret.TurretType, turret.UpgradeLevel));
                    this.buttonsText.StringBuilder.Append("$) ");
                    this.buttonsText.StringBuilder.Append((char)1000);
                    this.buttonsText.StringBuilder.AppendLine();
                }
                else
                {
                    // At Level 6 no XP line is written. Otherwise the progress is cut to a whole
                    // percent, so an XpProgress of 0.456 gives 45.
                    if (turret.Level != 6)
                    {
                        this.buttonsText.StringBuilder.AppendNumber((int)(turret.XpProgress * 100));
                        this.buttonsText.StringBuilder.Append("% ");
                        this.buttonsText.StringBuilder.Append(LanguageExtender.Translate("EXP"));
                        this.buttonsText.StringBuilder.AppendLine();
                    }
                }
            }
            // The sell line is appended last and without a trailing newline, so it is the final
            // row of the box. Its price comes from SellPrice for the current type and level and is
            // followed by character 1003.
            if (turret.CanBeSold)
            {
                this.buttonsText.StringBuilder.Append(LanguageExtender.Translate("SELL_FOR"));
                this.buttonsText.StringBuilder.Append(' ');
                this.buttonsText.StringBuilder.AppendNumber(GameGlobals.SellPrice(turret.TurretType, turret.UpgradeLevel));
                this.buttonsText.StringBuilder.Append("$ ");
                this.buttonsText.StringBuilder.Append((char)1003);
            }
        }
    }
}
