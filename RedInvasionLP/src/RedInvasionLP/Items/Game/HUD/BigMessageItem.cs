/*
 * Shows a large centred warning banner ahead of boss and stealth waves, together with a matching
 * voice line. While the stage is playing, DoUpdate scans the wave list. If the banner is hidden,
 * it fills the banner for the first boss or stealth wave whose time is less than 4500 stage-timer
 * units ahead and shows it for 5.5 seconds. The visible banner then animates its scale and alpha
 * until its duration runs out.
 */
using System;
using System.Linq;
using System.Text;
using Quasar;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using RedInvasionLP.Logic.Stage;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic;

namespace RedInvasionLP.Items.Game.HUD
{
    class BigMessageItem : RenderItem
    {
        Stage stage;

        TextMesh text;

        float lastAppearance;

        float duration;

        bool shownResult;

        SimpleAudio bossEnemiesVoice;

        SimpleAudio spyEnemiesVoice;

        public BigMessageItem(Stage stage)
        {
            this.text = new TextMesh(BitmapFontManager.Fonts["HUD_Big"], new TextDrawProperties(new Vector2(0, Engine.GUIHeight * 0.2f), HorizontalAlignment.Center), 20, true);
            this.addMesh(this.text);

            this.stage = stage;

            this.bossEnemiesVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/Boss"]);
            this.spyEnemiesVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/Spy"]);
        }

        /// <summary>
        /// Each sound is nulled after it is disposed, so a repeated Dispose skips it.
        /// </summary>
        public override void Dispose()
        {
            if (this.bossEnemiesVoice != null)
            {
                this.bossEnemiesVoice.Dispose();
                this.bossEnemiesVoice = null;
            }
            if (this.spyEnemiesVoice != null)
            {
                this.spyEnemiesVoice.Dispose();
                this.spyEnemiesVoice = null;
            }

            base.Dispose();
        }

        void Show(float duration)
        {
            // The appearance time is taken from the default timer rather than the stage timer, and
            // DoUpdate measures the animation against that same clock.
            this.lastAppearance = Timer.DefaultTimer.TotalTimeSeconds;
            this.Visible = true;
            this.duration = duration;
        }

        protected override void DoUpdate()
        {
            switch (this.stage.StageState)
            {
                case StageState.Playing:
                    foreach (WaveDefinition waveDef in this.stage.WaveManager.Waves)
                    {
                        if (waveDef.IsBoss || waveDef.IsStealth)
                        {
                            // Only a hidden banner is refilled, so a message that is already
                            // showing is not restarted. Once Show has run, Visible is true and the
                            // remaining waves in the same loop are skipped.
                            if (!this.Visible && waveDef.Time - this.stage.Timer.TotalTime < 4500)
                            {
                                // UnitX sets the diffuse colour to the red channel only.
                                this.text.Diffuse = Vector3.UnitX;
                                this.text.StringBuilder.Length = 0;
                                this.text.StringBuilder.Append(waveDef.IsBoss ? "BOSS_WARNING".Translate() : "STEALTH_WARNING".Translate());
                                if (waveDef.IsBoss)
                                {
                                    this.bossEnemiesVoice.Start();
                                }
                                else
                                {
                                    this.spyEnemiesVoice.Start();
                                }
                                this.Show(5.5f);
                            }
                        }
                    }
                    break;
            }
            if (this.Visible)
            {
                float delta = Timer.DefaultTimer.TimeSince(this.lastAppearance);
                if (delta > this.duration)
                {
                    this.Visible = false;
                }

                // t moves from 0 to 1 over the display. The first 0.25 s eases it up to 0.475, the
                // middle phase creeps it to 0.525, and the last 0.25 s eases it on to 1. For a
                // duration of 5.5 and a delta of 5.4, k = 0.6 and t ≈ 0.525 + 0.368 × 0.475 ≈
                // 0.70.
                float t;
                if (delta < 0.25f)
                {
                    t = (delta) / 0.25f;
                    t = (float)Math.Pow(t, 0.5f) * 0.475f;
                }
                else if (this.duration - delta < 0.25f)
                {
                    float k = (0.25f - (this.duration - delta)) / 0.25f;
                    t = 0.525f + (1.0f - (float)Math.Pow(1.0f - k, 0.5f)) * 0.475f;
                }
                else
                {
                    t = 0.475f + (delta - 0.25f) / (this.duration - 0.5f) * 0.05f;
                }
                // Alpha peaks at 1 when t is 0.5 and falls to 0 at either end. A t of about 0.70
                // gives an alpha of about 0.60, and during the middle phase alpha stays at 0.95 or
                // more.
                this.text.Alpha = GameMath.Clamp(0, 1, 1.0f - 2.0f * Math.Abs(t - 0.5f));
                this.text.Scale = GameMath.Interpolate(1.5f, 0.5f, t);
            }

            base.DoUpdate();
        }
    }
}
