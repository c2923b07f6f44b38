/*
 * Hosts the turret purchase wheel and the stage briefing panel, driving both from events raised by
 * the stage and its player. When the player opens the purchase screen, the wheel is refilled with
 * one option for each turret type the level allows, keyed by the type's integer value, and the
 * wheel is given focus. Closing the screen hides the wheel and hands the chosen type back to the
 * player. The chosen turret's voice line plays only when the choice differs from the previous one.
 * The briefing is shown on the stage's event, and interacting with it tells the stage the message
 * was accepted.
 */
using System;
using Quasar;
using Quasar.GUI;
using Quasar.GUI.Controls;
using RedInvasionLP.Template;
using RedInvasionLP.Template.Controls;
using Quasar.Elements;
using Quasar.Scenes;
using Quasar.Global;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;
using TurretTypes = RedInvasionLP.Logic.Stage.Turret.TurretTypes;
using RedInvasionLP.Logic;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace RedInvasionLP.Scenes
{
    class UpgradeLayout : Layout
    {
        Stage stage;

        UpgradeWheel upgradeWheel;

        StageBriefing briefing;

        /// <summary>
        /// Played both when the wheel opens and when it closes.
        /// </summary>
        SimpleAudio appearWheelSound;

        SimpleAudio turretAntiAirVoice;

        SimpleAudio turretArtilleryVoice;

        SimpleAudio turretCannonVoice;

        SimpleAudio turretBazookaVoice;

        SimpleAudio turretEnergyVoice;

        SimpleAudio turretFreezeVoice;

        SimpleAudio turretGatlingVoice;

        SimpleAudio turretRadarVoice;

        SimpleAudio turretStandardVoice;

        SimpleAudio turretAmplifierVoice;

        SimpleAudio turretFlakVoice;

        /// <summary>
        /// The last turret type whose voice line was played, stored as an integer. Its starting
        /// value of -1 matches no option, so the first selection always plays a voice line. It
        /// keeps its value between wheel openings, so picking the same turret again stays silent.
        /// </summary>
        int lastSelectedOption = -1;

        public UpgradeLayout(Stage stage)
            : base("Layout", "", ExtendedGameTemplate.Template)
        {
            this.stage = stage;

            this.appearWheelSound = new SimpleAudio(SoundEffectManager.SoundEffects["WheelAppear"]);

            this.upgradeWheel = new UpgradeWheel(this);
            // Both controls start hidden and are shown only by the stage and player events wired
            // below.
            this.upgradeWheel.Visible = false;
            this.AddControl(this.upgradeWheel);

            this.briefing = new StageBriefing(this);
            this.briefing.Visible = false;
            this.briefing.OnInteract += new Action(briefing_OnInteract);
            this.AddControl(this.briefing);

            // No control is active until one of the panels is shown.
            this.ActiveControl = null;

            this.stage.Player.OnShowTurretPurchaseScreen += new Action(stage_OnShowTurretPurchaseScreen);
            // The player's hide event expects a TurretTypes result, which this handler supplies
            // from the wheel selection.
            this.stage.Player.OnHideTurretPurchaseScreen += new Func<TurretTypes>(Player_OnHideTurretPurchaseScreen);

            this.stage.OnShowBriefing += new System.Action(stage_OnShowMessage);

            this.turretAntiAirVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretAntiAir"]);
            this.turretArtilleryVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretArtillery"]);
            this.turretCannonVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretCannon"]);
            this.turretBazookaVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretBazooka"]);
            this.turretEnergyVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretEnergy"]);
            this.turretFreezeVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretFreeze"]);
            this.turretGatlingVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretGatling"]);
            this.turretRadarVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretRadar"]);
            this.turretStandardVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretStandard"]);
            this.turretAmplifierVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretAmplifier"]);
            this.turretFlakVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/TurretFlak"]);
        }

        /// <summary>
        /// The stage is notified first, then the panel is hidden and cleared as the active control,
        /// so the hidden briefing no longer holds it.
        /// </summary>
        void briefing_OnInteract()
        {
            this.stage.MessageAccepted();
            this.briefing.Visible = false;
            this.ActiveControl = null;
        }

        void stage_OnShowMessage()
        {
            this.briefing.Visible = true;
            this.ActiveControl = this.briefing;
        }

        void stage_OnShowTurretPurchaseScreen()
        {
            this.appearWheelSound.Start();
            // Clearing first stops options from a previous opening from piling up, because the
            // level's available set is rebuilt on every opening.
            this.upgradeWheel.ClearOptions();
            // TurretTypes.Count marks the end of the enum range, so every type below it is checked
            // against the level definition.
            for (int i = 0; i < (int)TurretTypes.Count; i++)
            {
                if (this.stage.LevelDefinition.IsTurretAvailable((TurretTypes)i))
                {
                    UpgradeWheel.Option option = new UpgradeWheel.Option();
                    option.Description = Turret.GetTurretTypeDescription((TurretTypes)i) ;
                    option.Title = Turret.GetTurretTypeTitle((TurretTypes)i);
                    option.Price = GameGlobals.TurretPrice((TurretTypes)i);
                    // The icon is looked up among already registered textures, using the path from
                    // GetTurretTypeTexturePath.
                    option.Texture = TextureManager.Textures[GetTurretTypeTexturePath((TurretTypes)i)];
                    // The option id is the enum's integer value, which is why SelectedOption can
                    // be cast straight back to TurretTypes when the wheel closes. If only types 2
                    // and 5 are available, the wheel holds ids 2 and 5, not 0 and 1.
                    this.upgradeWheel.AddOption(i, option);
                }
            }

            this.ActiveControl = this.upgradeWheel;
            this.upgradeWheel.Visible = true;
        }

        /// <summary>
        /// Releases the wheel sound and all eleven voice lines, nulling each one so a repeated
        /// Dispose skips it.
        /// </summary>
        public override void Dispose()
        {
            if (this.turretAntiAirVoice != null)
            {
                this.turretAntiAirVoice.Dispose();
                this.turretAntiAirVoice = null;
            }
            if (this.turretArtilleryVoice != null)
            {
                this.turretArtilleryVoice.Dispose();
                this.turretArtilleryVoice = null;
            }
            if (this.turretCannonVoice != null)
            {
                this.turretCannonVoice.Dispose();
                this.turretCannonVoice = null;
            }
            if (this.turretBazookaVoice != null)
            {
                this.turretBazookaVoice.Dispose();
                this.turretBazookaVoice = null;
            }
            if (this.turretEnergyVoice != null)
            {
                this.turretEnergyVoice.Dispose();
                this.turretEnergyVoice = null;
            }
            if (this.turretFreezeVoice != null)
            {
                this.turretFreezeVoice.Dispose();
                this.turretFreezeVoice = null;
            }
            if (this.turretGatlingVoice != null)
            {
                this.turretGatlingVoice.Dispose();
                this.turretGatlingVoice = null;
            }
            if (this.turretRadarVoice != null)
            {
                this.turretRadarVoice.Dispose();
                this.turretRadarVoice = null;
            }
            if (this.turretStandardVoice != null)
            {
                this.turretStandardVoice.Dispose();
                this.turretStandardVoice = null;
            }
            if (this.appearWheelSound != null)
            {
                this.appearWheelSound.Dispose();
                this.appearWheelSound = null;
            }
            if (this.turretAmplifierVoice != null)
            {
                this.turretAmplifierVoice.Dispose();
                this.turretAmplifierVoice = null;
            }
            if (this.turretFlakVoice != null)
            {
                this.turretFlakVoice.Dispose();
                this.turretFlakVoice = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Hides the wheel and clears the active control before reading the selection, then returns
        /// the chosen type.
        /// </summary>
        TurretTypes Player_OnHideTurretPurchaseScreen()
        {
            this.appearWheelSound.Start();
            this.upgradeWheel.Visible = false;
            this.ActiveControl = null;
            // A SelectedOption of -1 means the wheel holds no selection; in that case
            // TurretTypes.Count is returned as the no-choice value.
            if (this.upgradeWheel.SelectedOption != -1)
            {
                TurretTypes selection = (TurretTypes)this.upgradeWheel.SelectedOption;
                // Choosing Cannon twice in a row plays the Cannon voice once. Choosing Cannon,
                // then Radar, then Cannon plays a voice line all three times.
                if (this.upgradeWheel.SelectedOption != this.lastSelectedOption)
                {
                    this.lastSelectedOption = this.upgradeWheel.SelectedOption;
                    switch (selection)
                    {
                        case TurretTypes.AntiAir: this.turretAntiAirVoice.Start(); break;
                        case TurretTypes.Flak: this.turretFlakVoice.Start(); break;
                        case TurretTypes.Amplifier: this.turretAmplifierVoice.Start(); break;
                        case TurretTypes.Artillery: this.turretArtilleryVoice.Start(); break;
                        case TurretTypes.Cannon: this.turretCannonVoice.Start(); break;
                        case TurretTypes.Bazooka: this.turretBazookaVoice.Start(); break;
                        case TurretTypes.Energy: this.turretEnergyVoice.Start(); break;
                        case TurretTypes.Freeze: this.turretFreezeVoice.Start(); break;
                        case TurretTypes.Gatling: this.turretGatlingVoice.Start(); break;
                        case TurretTypes.Radar: this.turretRadarVoice.Start(); break;
                        case TurretTypes.Standard: this.turretStandardVoice.Start(); break;
                    }
                }
                return selection;
            }
            return TurretTypes.Count;
        }

        /// <summary>
        /// Maps a turret type to its HUD icon path; for example, Energy uses the SolarPlant icon.
        /// Any value without its own case, such as Count, falls to the default branch.
        /// </summary>
        public static string GetTurretTypeTexturePath(TurretTypes turretType)
        {
            switch (turretType)
            {
                case TurretTypes.Energy:
                    return "HUD/Icons/SolarPlant";
                case TurretTypes.AntiAir:
                    return "HUD/Icons/AATurret";
                case TurretTypes.Artillery:
                    return "HUD/Icons/Artillery";
                case TurretTypes.Standard:
                    return "HUD/Icons/BasicTurret";
                case TurretTypes.Cannon:
                    return "HUD/Icons/Cannon";
                case TurretTypes.Bazooka:
                    return "HUD/Icons/Bazooka";
                case TurretTypes.Freeze:
                    return "HUD/Icons/FreezeGun";
                case TurretTypes.Gatling:
                    return "HUD/Icons/Gatling";
                case TurretTypes.Radar:
                    return "HUD/Icons/Radar";
                case TurretTypes.Flak:
                    return "HUD/Icons/Flak";
                case TurretTypes.Amplifier:
                    return "HUD/Icons/Amplifier";
                default:
                    return "";
            }
        }
    }
}
