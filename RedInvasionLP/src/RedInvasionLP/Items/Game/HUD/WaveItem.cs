/*
 * Draws the HUD panel that shows the current wave number out of the level's wave count, a
 * countdown to the next queued wave and an icon for that wave's enemy type. The constructor builds
 * the background, inner panel, icon and four text meshes, and sizes and places them once from font
 * metrics. Each visible update rebuilds the countdown every frame but rebuilds the wave text and
 * icon only when the wave number changes, tracked through lastWave. All values are read from the
 * Stage passed in, through its WaveManager, LevelDefinition and Timer.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Meshes;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Shaders;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;
#endregion

namespace RedInvasionLP.Items.Game.HUD
{
    internal class WaveItem : RenderItem
    {
        HUDRectangle bgMesh;
        HUDDetailRectangle innerBgMesh;
        Sized2DRectangleMesh enemyIconMesh;
        Stage stage;
        TextMesh nextText, timerText, waveText, waveProgressText;
        
        public Vector2 Size => bgMesh.Size;
        
        public WaveItem(Stage stage)
        {
            this.stage = stage;

            bgMesh = new HUDRectangle(Vector2.One, Vector2.Zero);
            addMesh(bgMesh);

            innerBgMesh = new HUDDetailRectangle(Vector2.One);
            addMesh(innerBgMesh);

            enemyIconMesh = new Sized2DRectangleMesh(new Vector2(64),
                TextureManager.Textures["HUD/Icons/Artillery"]);
            // Adding the overlay as a second texture creates slot 1, which DoUpdate later replaces
            // with the boss or stealth overlay.
            enemyIconMesh.FirstMaterial.Textures.Add(TextureManager.Textures["HUD/Icons/EnemyBossOverlay"]);
            enemyIconMesh.Diffuse = Vector3.One;
            addMesh(enemyIconMesh);

            var bigFont = BitmapFontManager.Fonts["HUD_Big"];
            var font = BitmapFontManager.Fonts["HUD_Small"];

            nextText = new TextMesh(font, new TextDrawProperties(HorizontalAlignment.Center), 6);
            nextText.Text = "NEXT".Translate();
            addMesh(nextText);

            timerText = new TextMesh(font, new TextDrawProperties(HorizontalAlignment.Center), 6, true);
            timerText.StringBuilder.Append("0:00");
            addMesh(timerText);

            waveText = new TextMesh(font, new TextDrawProperties(HorizontalAlignment.Right), 6);
            waveText.Text = "WAVE".Translate();
            addMesh(waveText);

            waveProgressText = new TextMesh(font, new TextDrawProperties(HorizontalAlignment.Right), 6, true);
            // The "99/99" placeholder is there so that its length sets the width of the right-hand
            // column below.
            waveProgressText.StringBuilder.Append("99/99");
            addMesh(waveProgressText);

            // Column widths are the character count times the width of 'A', so the layout fits the
            // longest of the translated label and the widest expected value; 4 matches the length
            // of "0:00".
            var leftTextsWidth = System.Math.Max("NEXT".Translate().Length, 4) * font.CharInfo['A'].Width;
            var rightTextsWidth = System.Math.Max("WAVE".Translate().Length,
                waveProgressText.StringBuilder.ToString().Length) * font.CharInfo['A'].Width;

            // Worked example, assuming 'A' is 10 wide and both labels translate to 4 characters:
            // left width 40, right width max(4, 5) * 10 = 50, inner size X = 40 + 64 - 6 = 98,
            // outer size X = 50 + 98 + 18 = 166.
            innerBgMesh.Size = new Vector2(leftTextsWidth + enemyIconMesh.Size.X - 6,
                bigFont.FontInfo.LineHeight - 20);

            bgMesh.Size = new Vector2(rightTextsWidth + innerBgMesh.Size.X + 18,
                innerBgMesh.Size.Y + 20);

            // Offsets are measured from the panel's centre; labels sit at Y 19 and values at Y -9.
            // With the example sizes, waveText lands at X = -83 + 4 + 25 = -54, on the left side
            // of the panel.
            waveText.Offset = new Vector2(-bgMesh.Size.X * 0.5f + 4 + rightTextsWidth * 0.5f, 19);
            waveProgressText.Offset = new Vector2(waveText.Offset.X, -9);

            // This right-aligns the inner panel 14 units from the outer edge; in the example it
            // gives 83 - 49 - 14 = 20. The icon and the NEXT/timer texts are then chained off this
            // offset.
            innerBgMesh.Offset = new Vector2(bgMesh.Size.X * 0.5f - innerBgMesh.Size.X * 0.5f - 14, 0);

            enemyIconMesh.Offset = new Vector2(innerBgMesh.Size.X * 0.5f - 4 - enemyIconMesh.Size.X * 0.5f, 0)
                + innerBgMesh.Offset;

            nextText.Offset = new Vector2(-enemyIconMesh.Size.X * 0.5f - 3, 19) 
                + enemyIconMesh.Offset;
            timerText.Offset = new Vector2(nextText.Offset.X - 2, -9);
        }

        /// <summary>
        /// Starts at -1 so that the first visible update builds the wave text and icon, unless
        /// CurrentWave itself is -1.
        /// </summary>
        int lastWave = -1;

        /// <summary>
        /// When hidden, nothing is refreshed and lastWave keeps its old value, so a wave change
        /// that happens while hidden is picked up on the next visible frame.
        /// </summary>
        protected override void DoUpdate()
        {
            if (Visible)
            {
                int currentWaveId = stage.WaveManager.CurrentWave;
                // The timer is cleared every frame; if no branch below appends anything, for
                // example when the countdown is already at 0, it stays blank.
                timerText.StringBuilder.Length = 0;

                if (currentWaveId != lastWave)
                {
                    waveProgressText.StringBuilder.Length = 0;

                    // A wave number of 0 or below is shown as "-", and "/total" is added only when
                    // the level defines at least one wave.
                    if (currentWaveId > 0)
                        waveProgressText.StringBuilder.AppendNumber(stage.WaveManager.CurrentWave);
                    else
                        waveProgressText.StringBuilder.Append('-');

                    int lvCount = stage.LevelDefinition.Waves.Count;
                    if (lvCount > 0)
                    {
                        waveProgressText.StringBuilder.Append('/');
                        waveProgressText.StringBuilder.AppendNumber(stage.LevelDefinition.Waves.Count);
                    }
                }

                if (stage.WaveManager.Waves.Count > 0)
                {
                    enemyIconMesh.Alpha = 1;
                    // The icon's texture and shader depend only on Waves[0] and are swapped only
                    // when the wave number changes. A boss wave takes precedence over a stealth
                    // wave for the overlay, and waves that are neither use the plain GUI shader.
                    if (currentWaveId != lastWave)
                    {
                        enemyIconMesh.Texture = TextureManager.Textures["HUD/Icons/" +
                            Enemy.EnemyBehaviorText(stage.WaveManager.Waves[0].EnemyType)];

                        if (stage.WaveManager.Waves[0].IsBoss || stage.WaveManager.Waves[0].IsStealth)
                        {
                            enemyIconMesh.Shader = ShaderManager.Shaders["GUIOverlay"];

                            if (stage.WaveManager.Waves[0].IsBoss)
                                enemyIconMesh.FirstMaterial.Textures[1] = TextureManager.Textures["HUD/Icons/EnemyBossOverlay"];
                            else if (stage.WaveManager.Waves[0].IsStealth)
                                enemyIconMesh.FirstMaterial.Textures[1] = TextureManager.Textures["HUD/Icons/EnemySpyOverlay"];
                        }
                        else
                            enemyIconMesh.Shader = ShaderManager.Shaders["GUI"];
                    }

                    // Remaining milliseconds until Waves[0] starts, clamped at 0 and then
                    // integer-divided into whole seconds. For example, 125400 ms gives 125 s.
                    var time = (int)System.Math.Max(stage.WaveManager.Waves[0].Time - stage.Timer.TotalTime, 0) / 1000;
                    if (time > 0)
                    {
                        // Minutes are capped at 9 and seconds at 59, so 125 s shows 2 minutes and
                        // 5 seconds, while 700 s gives min(11, 9) = 9 and min(160, 59) = 59,
                        // displaying 9:59.
                        var timeMin = System.Math.Min(time / 60, 9);
                        time = System.Math.Min(time - timeMin * 60, 59);

                        timerText.StringBuilder.AppendNumber(timeMin);
                        timerText.StringBuilder.Append(':');
                        timerText.StringBuilder.AppendNumber((float)time, 2, AppendNumberOptions.RoundAppend);
                    }
                }
                else
                {
                    // With no queued waves, the timer shows dashes and the icon is hidden through
                    // alpha 0 rather than being removed.
                    timerText.StringBuilder.Append("--:--");
                    enemyIconMesh.Alpha = 0;
                }

                lastWave = currentWaveId;
            }

            base.DoUpdate();
        }
    }
}
