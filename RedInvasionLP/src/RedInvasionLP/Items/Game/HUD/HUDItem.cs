/*
 * Builds and drives the in-game heads-up display for a Stage. The constructor places tooltips, the
 * life, wave and money readouts and three detail panels around a rectangle inset to 41% of the GUI
 * size from its center. Each frame, DoUpdate reads the player's state, the map cell under the
 * player and the player's held care package to decide which tooltips and panels show. LifeItem
 * turns the player's life count into a glyph-plus-number readout and plays voice cues as it
 * changes. ToolTipText pairs a half-transparent background with text and refits the background on
 * request.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;


namespace RedInvasionLP.Items.Game.HUD {
  class HUDItem : RenderItem {
    Stage stage;
    ToolTipText buildTooltip;
    ToolTipText usePackageTooltip;
    ToolTipText pickupPackageTooltip;
    TurretDetailsItem turretDetailsItem;
    BuildDetailsItem buildDetailsItem;
    CarePackageDetailsItem carePackageDetailsItem;
    /// <summary>
    /// Y of the care-package tooltip's center, kept so DoUpdate can move it horizontally after its
    /// text changes without recomputing the vertical stack.
    /// </summary>
    float toolTipYPos;

    public HUDItem(Stage stage) {
      // Each child is centered at plus or minus halfSize, shifted inward by half its own size, so
      // its outer edge lands on the inset boundary; e.g. a 100-wide tooltip centered at
      // -halfSize.X + 50 spans -halfSize.X to -halfSize.X + 100.
      Vector2 halfSize = Engine.GUISize * 0.41f;
      this.stage = stage;

      ToolTipText fastForwardTooltip = new ToolTipText(LanguageExtender.Translate("FAST_FORWARD"), false);
      fastForwardTooltip.Transform.Translation = new Vector3(-halfSize.X + fastForwardTooltip.Size.X * 0.5f, -halfSize.Y + fastForwardTooltip.Size.Y * 0.5f, 0);
      addChild(fastForwardTooltip);

      buildTooltip = new ToolTipText(LanguageExtender.Translate("PRESS_TO_BUILD"), false);
      buildTooltip.Transform.Translation = new Vector3(halfSize.X - buildTooltip.Size.X * 0.5f, -halfSize.Y + buildTooltip.Size.Y * 0.5f, 0);
      addChild(buildTooltip);

      pickupPackageTooltip = new ToolTipText(LanguageExtender.Translate("PICKUP_PACKAGE"), false);
      // Stacked above the build tooltip on the same corner: its center moves by the build
      // tooltip's height plus a 10-unit gap.
      pickupPackageTooltip.Transform.Translation = new Vector3(halfSize.X - pickupPackageTooltip.Size.X * 0.5f, -halfSize.Y + pickupPackageTooltip.Size.Y * 0.5f + buildTooltip.Size.Y + 10, 0);
      addChild(pickupPackageTooltip);

      ToolTipText zoomTooltip = new ToolTipText(LanguageExtender.Translate("ZOOM"), false);
      // All ToolTipText backgrounds are one line height plus 4 tall with the same font, so moving
      // the center by one height plus 8 leaves an 8-unit gap above the fast-forward tooltip.
      zoomTooltip.Transform.Translation = new Vector3(-halfSize.X + zoomTooltip.Size.X * 0.5f, fastForwardTooltip.Transform.Translation.Y + fastForwardTooltip.Size.Y + 8, 0);
      addChild(zoomTooltip);

      usePackageTooltip = new ToolTipText(LanguageExtender.Translate("USE_CARE_PACKAGE"), true);
      // Third in the stack on the -X side, above fast-forward and zoom with 10-unit steps; this
      // tooltip passes true so DoUpdate can rewrite its StringBuilder.
      toolTipYPos = -halfSize.Y + usePackageTooltip.Size.Y * 0.5f + fastForwardTooltip.Size.Y + 10 + zoomTooltip.Size.Y + 10;
      usePackageTooltip.Transform.Translation = new Vector3(-halfSize.X + usePackageTooltip.Size.X * 0.5f, toolTipYPos, 0);
      addChild(usePackageTooltip);

      LifeItem lifeItem = new LifeItem(stage);
      lifeItem.Transform.Translation = new Vector3(-halfSize.X + lifeItem.Size.X * 0.5f, halfSize.Y - lifeItem.Size.Y * 0.5f, 0);
      addChild(lifeItem);

      WaveItem waveItem = new WaveItem(stage);
      // Sits on the same row as the life readout, 10 units past its +X edge.
      waveItem.Transform.Translation = 
        new Vector3(lifeItem.Transform.Translation.X + lifeItem.Size.X * 0.5f + 10 + waveItem.Size.X * 0.5f, lifeItem.Transform.Translation.Y, 0);
      addChild(waveItem);

      MoneyItem moneyItem = new MoneyItem(stage);
      moneyItem.Transform.Translation = new Vector3(halfSize.X - moneyItem.Size.X * 0.5f, halfSize.Y - moneyItem.Size.Y * 0.5f, 0);
      addChild(moneyItem);

      // The turret, build and care-package panels all share the +X, -Y corner with the build
      // tooltip, so which one is seen depends on the visibility set each frame.
      turretDetailsItem = new TurretDetailsItem();
      turretDetailsItem.Transform.Translation = new Vector3(halfSize.X - turretDetailsItem.Size.X * 0.5f, -halfSize.Y + turretDetailsItem.Size.Y * 0.5f, 0);
      addChild(turretDetailsItem);

      buildDetailsItem = new BuildDetailsItem(stage);
      buildDetailsItem.Transform.Translation = new Vector3(halfSize.X - buildDetailsItem.Size.X * 0.5f, -halfSize.Y + buildDetailsItem.Size.Y * 0.5f, 0);
      addChild(buildDetailsItem);

      carePackageDetailsItem = new CarePackageDetailsItem(stage);
      carePackageDetailsItem.Transform.Translation = new Vector3(halfSize.X - carePackageDetailsItem.Size.X * 0.5f, -halfSize.Y + carePackageDetailsItem.Size.Y * 0.5f, 0);
      addChild(carePackageDetailsItem);
    }

    public override void Dispose() {
      base.Dispose();
    }

    protected override void DoUpdate() {
      // The whole HUD hides outside playable states; the per-child flags below are still updated.
      Visible = stage.IsInPlayableState;

      if (stage.Player.State == Player.PlayerStates.Playing) {
        // Turret on the player's current cell, or null when none stands there; null turns the
        // build tooltip on and the turret panel off.
        Turret turret = stage.Map.GetTurret(stage.Player.CurrentCell);
        CarePackages package;
        int packageIndex;
        bool carepackageAvailable = stage.Map.IsCarePackageAvailable(stage.Player.CurrentCell, out package, out packageIndex);

        if (stage.Player.HasCarePackage) {
          usePackageTooltip.Visible = true;
          // The text is cleared and rebuilt every frame while a package is held, so a change of
          // package type shows at once; the prefix is the same translated key used at
          // construction.
          usePackageTooltip.StringBuilder.Length = 0;
          usePackageTooltip.StringBuilder.Append(LanguageExtender.Translate("USE_CARE_PACKAGE"));
          usePackageTooltip.StringBuilder.Append(Logic.CarePackageDefinition.GetCarePackageDescription(stage.Player.CarePackageType));
          // The new text changes the tooltip's width, so the center X is recomputed to keep its -X
          // edge on the inset boundary, and UpdateBG refits the background to the new text.
          usePackageTooltip.Transform.Translation = new Vector3(-Engine.GUIWidth * 0.41f + usePackageTooltip.Size.X * 0.5f, toolTipYPos, 0);
          usePackageTooltip.UpdateBG();
        } else
          usePackageTooltip.Visible = false;

        // While playing, exactly one of the build tooltip and the turret panel is visible: build
        // when the cell has no turret, turret details otherwise.
        buildTooltip.Visible = turret == null;
        pickupPackageTooltip.Visible = carepackageAvailable;
        turretDetailsItem.Visible = !buildTooltip.Visible;
        if (turretDetailsItem.Visible)
          turretDetailsItem.SetTurret(turret);
      }
      else {
        // In any other player state the four player-driven elements are hidden; the build and
        // care-package panels are not touched here.
        usePackageTooltip.Visible = buildTooltip.Visible = pickupPackageTooltip.Visible = turretDetailsItem.Visible = false;
      }

      base.DoUpdate();

    }

    #region Helper classes

    /// <summary>
    /// Life readout: a background sized for a glyph, a space and as many digits as the level's
    /// initial lives, with voice cues on life changes.
    /// </summary>
    class LifeItem : RenderItem {
      int maxLifeValue;
      BorderedRectangle bgMesh;
      private Player player;
      TextMesh textMesh;

      GroupedAudio baseUnderAttackVoice;
      SimpleAudio lowEnergyVoice;

      /// <summary>
      /// Timer value at the last accepted life change; keeps the base-under-attack voice from
      /// restarting within 5000 timer units of the previous change.
      /// </summary>
      long lastAttackTime;

      public int LifeValue {
        set {
          // Values above the initial lives and repeats of the last value are ignored, so text and
          // voices react only to real changes; lastLifeValue starts at -1, so the first valid
          // value always passes.
          if (value <= maxLifeValue && value != lastLifeValue) {
            lastLifeValue = value;
            // Below half of max lives the low-energy voice plays once, replacing
            // base-under-attack, after which lowEnergyMessage stays false; e.g. with 20 max lives,
            // dropping to 9 gives 0.45. Otherwise base-under-attack plays only if more than 5000
            // units passed since the last change, and lastAttackTime is reset on every change
            // either way.
            if (lastLifeValue / (float)maxLifeValue < 0.5f && lowEnergyMessage && stage.IsInPlayableState) {
              baseUnderAttackVoice.Stop();
              lowEnergyVoice.Start();
              lowEnergyMessage = false;
            }
            else if (stage.Timer.TotalTime - lastAttackTime > 5000 && stage.IsInPlayableState)
              baseUnderAttackVoice.Start();
            lastAttackTime = stage.Timer.TotalTime;

            textMesh.StringBuilder.Length = 0;
            // Glyph chosen by fraction of max lives: with 20 max, 14 lives (0.70) takes the first
            // glyph, 10 (0.50) the second, 6 (0.30) the third.
            float lives = lastLifeValue / (float)maxLifeValue;
            if (lives > 0.66f)
              textMesh.StringBuilder.Append('Ϩ');
            else if (lives > 0.33f)
              textMesh.StringBuilder.Append('ϩ');
            else
              textMesh.StringBuilder.Append('Ϫ');
            textMesh.StringBuilder.Append(' ');
            textMesh.StringBuilder.AppendNumber(lastLifeValue);
          }
        }
      }
      int lastLifeValue = -1;
      Stage stage;

      public Vector2 Size {
        get { return bgMesh.Size; }
      }

      bool lowEnergyMessage = true;

      public LifeItem(Stage stage) {
        this.stage = stage;
        player = stage.Player;
        maxLifeValue = stage.LevelDefinition.InitialLives;

        baseUnderAttackVoice = new GroupedAudio();
        baseUnderAttackVoice.AddAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/BaseUnderAttack1"]);
        baseUnderAttackVoice.AddAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/BaseUnderAttack2"]);
        lowEnergyVoice = new SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/LowEnergy"]);
        

        bgMesh = new Quasar.GameUtils.Meshes.HUDRectangle(Vector2.One, Vector2.Zero);
        addMesh(bgMesh);

        BitmapFont font = Quasar.Meshes.Text.BitmapFontManager.Fonts["HUD_Big"];
        textMesh = new Quasar.Meshes.Text.TextMesh(font, new TextDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Left), 5, true);
        addMesh(textMesh);
        // Width allows the digits of the initial lives plus two characters for glyph and space,
        // each as wide as 'T'; e.g. 20 lives and a 10-wide 'T' give 40. The offset shifts the
        // left-aligned text by half that width (integer division), then by 14.
        int charWidth = (maxLifeValue.ToString().Length + 2) * font.CharInfo['T'].Width;
        textMesh.Offset = new Vector2(14 - charWidth / 2, 9);

        bgMesh.Size = new Vector2(charWidth, font.FontInfo.LineHeight);
      }

      protected override void DoUpdate() {
        // Lives are pushed only while visible, so no change is registered and no cue plays while
        // the HUD is hidden.
        if (Visible)
          this.LifeValue = player.Lives;

        base.DoUpdate();
      }

      public override void Dispose() {
        // Both voices are disposed and nulled before the base dispose; the null checks let Dispose
        // run more than once.
        if (lowEnergyVoice != null) {
          lowEnergyVoice.Dispose();
          lowEnergyVoice = null;
        }
        if (baseUnderAttackVoice != null) {
          baseUnderAttackVoice.Dispose();
          baseUnderAttackVoice = null;
        }

        base.Dispose();
      }
    }

    /// <summary>
    /// Text label on a half-transparent rectangle sized from the measured text; callers that
    /// rewrite the StringBuilder must call UpdateBG to refit it.
    /// </summary>
    class ToolTipText : RenderItem {
      Sized2DRectangleMesh bgMesh;
      TextMesh textMesh;
      BitmapFont font;

      public Vector2 Size {
        get { return bgMesh.Size; }
      }

      public ToolTipText(string text, bool useStringBuilder) {
        bgMesh = new Sized2DRectangleMesh(Vector2.Zero, Vector3.Zero);
        bgMesh.Shader = ShaderManager.Shaders["GUIColor"];
        bgMesh.Alpha = 0.5f;
        addMesh(bgMesh);

        font = Quasar.Meshes.Text.BitmapFontManager.Fonts["HUD_Small"];
        textMesh = new TextMesh(font, new TextDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Center), 128, useStringBuilder);
        textMesh.Text = text;
        addMesh(textMesh);

        textMesh.Offset = new Vector2(0.5f, 4.5f);

        int strWidth = font.MeasureString(text);
        // Background is 12 wider than the text and 4 taller than one line; e.g. a 100-wide string
        // gives 112 by line height plus 4.
        bgMesh.Size = new Vector2(strWidth + 12, 4 + font.FontInfo.LineHeight);
      }

      public StringBuilder StringBuilder {
        get { return textMesh.StringBuilder; }
      }

      /// <summary>
      /// Measures the current StringBuilder contents instead of the constructor text, so it
      /// reflects whatever DoUpdate last wrote.
      /// </summary>
      public void UpdateBG() {
        int strWidth = font.MeasureString(StringBuilder);
        bgMesh.Size = new Vector2(strWidth + 12, 4 + font.FontInfo.LineHeight);
      }

    }

    #endregion
  }


  /// <summary>
  /// Panel for the care package the player is about to use: title, icon, package name and a
  /// two-line use/cancel legend, shown only in ActivateCarePackageMode.
  /// </summary>
  class CarePackageDetailsItem : RenderItem {
    HUDRectangle bgMesh;
    HUDDetailRectangle innerBGMesh;
    TextMesh title;
    Sized2DRectangleMesh packageIconMesh;
    TextMesh packageNameText;
    TextBoxMesh buttonsText;
    CarePackages package;
    Stage stage;

    bool wasVisible;

    public Vector2 Size {
      get { return bgMesh.Size; }
    }

    /// <summary>
    /// Text and icon reload only when the package differs from the last one set; the texture key is
    /// "HUD/Icons/" plus the same name string shown as text, so each package name needs a matching
    /// texture.
    /// </summary>
    public void SetCarePackage(CarePackages package) {
      if (this.package != package) {
        string packageName = Logic.CarePackageDefinition.GetCarePackageText(package);

        packageNameText.Text = packageName;
        packageIconMesh.Texture = TextureManager.Textures["HUD/Icons/" + packageName];
      }
      this.package = package;
    }

    protected override void DoUpdate() {
      Visible = stage.Player.State == Player.PlayerStates.ActivateCarePackageMode;
      if (Visible)
        SetCarePackage(stage.Player.CarePackageType);

      // wasVisible lets the cancel sound play once, on the frame the panel goes from shown to
      // hidden, i.e. when the player leaves activation mode.
      if (!Visible && wasVisible)
        Quasar.GameUtils.Template.GameTemplate.LayoutCancelAudio.Start();
      wasVisible = Visible;

      base.DoUpdate();
    }

    public CarePackageDetailsItem(Stage stage) {
      this.stage = stage;

      BitmapFont font = Quasar.Meshes.Text.BitmapFontManager.Fonts["HUD_Small"];

      // Outer panel is 250 wide and five lines tall; e.g. with a 20-unit line height it is 250 by
      // 100, the title center sits at 30, the inner box is 230 by 70 with its center at -50 + 10 +
      // 35 = -5, leaving 10 below it.
      bgMesh = new HUDRectangle(new Vector2(250, 5 * font.FontInfo.LineHeight), Vector2.Zero);
      addMesh(bgMesh);

      title = new TextMesh(font, new TextDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Center), 15, false);
      title.Text = LanguageExtender.Translate("CARE_PACKAGE");
      title.Offset = new Vector2(0, bgMesh.Size.Y * 0.5f - 20);
      addMesh(title);

      innerBGMesh = new HUDDetailRectangle(new Vector2(230, bgMesh.Size.Y - font.FontInfo.LineHeight - 10));
      innerBGMesh.Offset = new Vector2(0, -bgMesh.Size.Y * 0.5f + 10 + innerBGMesh.Size.Y * 0.5f);
      addMesh(innerBGMesh);

      packageIconMesh = new Sized2DRectangleMesh(new Vector2(64, 64), TextureManager.Textures["HUD/Icons/Standard"]);
      // Icon is pinned to the inner box's -X, +Y corner with a 5-unit inset; the name text starts
      // 5 past the icon's +X edge, 20 above its center.
      packageIconMesh.Offset = innerBGMesh.Offset + new Vector2(-innerBGMesh.Size.X * 0.5f + packageIconMesh.Size.X * 0.5f + 5, innerBGMesh.Size.Y * 0.5f - packageIconMesh.Size.Y * 0.5f - 5);
      addMesh(packageIconMesh);

      packageNameText = new TextMesh(font, new TextDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Left), 15, false);
      packageNameText.Offset = packageIconMesh.Offset + new Vector2(packageIconMesh.Size.X * 0.5f + 5, 20);
      addMesh(packageNameText);

      buttonsText =
        new TextBoxMesh(font, new TextBoxDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Right, 
          new Vector2(innerBGMesh.Size.X, font.FontInfo.LineHeight * 2), 1, Quasar.Meshes.Text.VerticalAlignment.Bottom, Vector2.Zero), 30, true);
      // Right- and bottom-aligned box, two lines tall and as wide as the inner box; its center
      // puts its bottom edge 18 above the outer panel's bottom, moved 10 toward -X. Its contents
      // are fixed here: a USE line and a CANCEL line, each ending with a glyph.
      buttonsText.Offset = new Vector2(-10, 18 + buttonsText.Size.Y * 0.5f - bgMesh.Size.Y * 0.5f);
      buttonsText.StringBuilder.Append(LanguageExtender.Translate("USE"));
      buttonsText.StringBuilder.Append(' ');
      buttonsText.StringBuilder.Append('Ϩ');
      buttonsText.StringBuilder.AppendLine();
      buttonsText.StringBuilder.Append(LanguageExtender.Translate("CANCEL"));
      buttonsText.StringBuilder.Append(' ');
      buttonsText.StringBuilder.Append('ϩ');
      buttonsText.StringBuilder.AppendLine();
      addMesh(buttonsText);

    }
  }
}
