/*
 * Draws the level grid for a LevelSelect and plays its interface sounds. The outer item owns the
 * locked-selection sound. The nested grid builds one square icon per visible cell and plays the
 * move, select and cancel sounds. Each icon re-reads its level every update from BaseIndex plus
 * its cell number, so scrolling only changes which level a cell shows. Icons show the 1-based
 * level number, three medal glyphs for open levels and, for locked ones, either a purchase prompt
 * or the medals still needed.
 */
using System;
using System.Linq;
using System.Text;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Meshes.Text;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Input;
using Quasar.Textures;
using RedInvasionLP.Logic;
using Quasar.Audios;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Game;
using Quasar.Language;

namespace RedInvasionLP.Template.Controls
{
    /// <summary>
    /// Item que é um menu com os níveis que pode escolher
    /// </summary>
    class LevelSelectItem : RenderItem
    {
        LevelSelectGrid levelSelectGrid;
        SimpleAudio wrongAudio;
        public LevelSelectItem(LevelSelect levelSelect)
        {
            levelSelectGrid = new LevelSelectGrid(levelSelect);
            addChild(levelSelectGrid);
            wrongAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Locked"]);
            // The locked sound plays whenever LevelSelect rejects an interact on an unavailable
            // level.
            levelSelect.OnWrongSelection += levelSelect_OnWrongSelection;
        }

        void levelSelect_OnWrongSelection(LevelDefinition obj)
        {
            if (wrongAudio != null)
            {
                wrongAudio.Start();
            }
        }

        public override void Dispose()
        {
            if (wrongAudio != null)
            {
                wrongAudio.Dispose();
            }
            // Nulling the field makes a second Dispose skip the audio, and the OnWrongSelection
            // handler then does nothing.
            wrongAudio = null;
            base.Dispose();
        }

        // ------------------------------------
        // a grelha de seleção de níveis

        private class LevelSelectGrid : RenderItem
        {
            LevelSelect levelSelect;
            public LevelSelect LevelSelect
            {
                get
                {
                    return (levelSelect);
                }
            }

            float lastChange;
            /// <summary>
            /// Last cursor index seen, used to detect a change so the move sound plays once per
            /// change.
            /// </summary>
            int lastIndex;
            float currentIndex;
            public float CurrentIndex
            {
                get
                {
                    return (currentIndex);
                }
            }

            /// <summary>
            /// One icon per visible cell, 5 × 2 = 10, not one per level.
            /// </summary>
            LevelGridItem[] icons = new LevelGridItem[LevelSelect.GridSize.X*LevelSelect.GridSize.Y];

            public LevelSelectGrid(LevelSelect levelSelect) : base()
            {
                this.levelSelect = levelSelect;
                
                // set initial level
                lastIndex = levelSelect.CurrentIndex;
                currentIndex = lastIndex;

                // levels choice
                Layout2D.LayoutData lastData = new Layout2D.LayoutData(new Vector2(Engine.GUIWidth*0.7f, Engine.GUIHeight*0.5f));
                // Cells are cut from a region 70% of the GUI width by 50% of its height, one per
                // grid position i of the 5 × 2 grid.
                for (int i = 0; i < LevelSelect.GridSize.X*LevelSelect.GridSize.Y; i++)
                {
                    Layout2D.LayoutData newLayout;
                    Layout2D.GridLayout(lastData, LevelSelect.GridSize.X, LevelSelect.GridSize.Y, 32, i, out newLayout);
                    icons[i] = new LevelGridItem(this, i, newLayout);
                    addChild(icons[i]);
                }

                Transform.Translation = new Vector3(0, 0, 0);

                // These subscriptions only play interface sounds.
                levelSelect.OnSelect += levelSelect_OnSelect;
                levelSelect.OnCancel += levelSelect_OnCancel;
            }

            void levelSelect_OnCancel()
            {
                GameTemplate.LayoutCancelAudio.Start();
            }

            void levelSelect_OnSelect(LevelDefinition obj)
            {
                GameTemplate.InteractionAudio.Start();
            }

            protected override void DoUpdate()
            {
                if (levelSelect.CurrentIndex != lastIndex)
                {
                    lastChange = Timer.DefaultTimer.TotalTimeSeconds;
                    lastIndex = levelSelect.CurrentIndex;
                    GameTemplate.MoveAudio.Start();
                }

                // The smoothed index is moved toward the cursor index by Approximate, with an
                // amount of twice the last frame interval in seconds, e.g. 0.032 for a 16 ms
                // frame.
                currentIndex = GameMath.Approximate(currentIndex, levelSelect.CurrentIndex, 2 * Timer.DefaultTimer.LastIntervalSeconds);

                base.DoUpdate();
            }

            // ------------------------------------
            // Interface gráfica de cada nível, com o número do nível, as medalhas e o texto para desbloquear
            private class LevelGridItem : RenderItem
            {
                float offset;
                TextMesh number;
                int index;
                LevelSelectGrid levelSelectBar;
                TextMesh stars;
                TextBoxMesh unlockText;
                Sized2DRectangleMesh bgSelected;


                public LevelGridItem(LevelSelectGrid levelSelectGrid, int index, Layout2D.LayoutData gridLayout)
                {
                    // Each cell is made square before any mesh is placed in it.
                    Layout2D.KeepAspectRatio(gridLayout, 1, out gridLayout);

                    this.index = index;
                    this.levelSelectBar = levelSelectGrid;

                    int currentIndex = levelSelectBar.LevelSelect.BaseIndex + index;
                    // The background chosen here reflects the level at BaseIndex plus this cell's
                    // number, and DoUpdate replaces the texture every frame anyway.
                    bool isAvailable = levelSelectBar.LevelSelect.IsLevelAvailable(currentIndex);

                    string texture = "GUI/WorldIconBG";
                    if (!isAvailable)
                    {
                        texture = "GUI/WorldIconBGLocked";
                    }

                    bgSelected = new Sized2DRectangleMesh(gridLayout, TextureManager.Textures[texture]);
                    addMesh(bgSelected);

                    Layout2D.LayoutData innerLayout;
                    Layout2D.InsideBorderLayout(gridLayout, 64, out innerLayout);

                    number = new TextMesh(BitmapFontManager.Fonts["HUD_Big"], new TextDrawProperties(0.8f, HorizontalAlignment.Center) , 4, true);
                    number.Alpha = 1;
                    // The number sits 40 units off the cell position, and the medal row 35 units
                    // the other way along Y.
                    number.Offset = gridLayout.position + new Vector2(0, 40);
                    number.Diffuse = Vector3.One;
                    addMesh(number);

                    unlockText = new TextBoxMesh(BitmapFontManager.Fonts["HUD_Small"], new TextBoxDrawProperties(HorizontalAlignment.Center, gridLayout, 1, VerticalAlignment.Top), 64, true);
                    unlockText.Offset += new Vector2(0, 18);
                    addMesh(unlockText);

                    stars = new TextMesh(BitmapFontManager.Fonts["HUD_Small"], new TextDrawProperties(1, gridLayout.position + new Vector2(0, -35), HorizontalAlignment.Center), 20, true);
                    addMesh(stars);
                }

                protected override void DoUpdate()
                {
                    int currentIndex = levelSelectBar.LevelSelect.BaseIndex + index;

                    // Cells past the last level are hidden, e.g. with 12 levels and BaseIndex 5,
                    // cell 7 would show index 12 and is hidden.
                    if (GameMath.Between(0, levelSelectBar.LevelSelect.LevelCount - 1, currentIndex))
                    {
                        Visible = true;
                        bool isAvailable = levelSelectBar.LevelSelect.IsLevelAvailable(currentIndex);

                        number.StringBuilder.Length = 0;
                        // Shown numbers are 1-based, so index 0 reads 1.
                        number.StringBuilder.AppendNumber(currentIndex+1);
                        stars.StringBuilder.Length = 0;
                        if (isAvailable)
                        {
                            // Three glyphs: one glyph for each medal earned and another for each
                            // one missing, so 2 medals give two of the first and one of the
                            // second. Locked levels show no glyphs.
                            for (int i = 0; i < 3; i++)
                            {
                                if (i < levelSelectBar.LevelSelect.LevelMedals(currentIndex))
                                {
                                    stars.StringBuilder.Append('ϴ');
                                }
                                else
                                {
                                    stars.StringBuilder.Append('ϵ');
                                }
                            }
                        }
                        // Cleared every frame, so open levels end up with no unlock text.
                        unlockText.StringBuilder.Length = 0;
                        bgSelected.Texture = TextureManager.Textures[isAvailable ? "GUI/WorldIconBG" : "GUI/WorldIconBGLocked"];

                        if (!isAvailable)
                        {
                            // In trial, a locked level that the medals would already open shows
                            // the purchase prompt. Otherwise the shortfall is shown: e.g. 10
                            // required with 4 total prints 6, then the glyph used for earned
                            // medals, then the translated text.
                            if (PlatformInterface.Instance.IsTrial && levelSelectBar.LevelSelect.LevelRequiredMedals(currentIndex) <= levelSelectBar.LevelSelect.TotalMedals)
                            {
                                unlockText.StringBuilder.Append(LanguageExtender.Translate("PURCHASE_TO_UNLOCK"));
                            }
                            else
                            {
                                unlockText.StringBuilder.AppendNumber(levelSelectBar.LevelSelect.LevelRequiredMedals(currentIndex) - levelSelectBar.LevelSelect.TotalMedals);
                                unlockText.StringBuilder.Append('ϴ');
                                unlockText.StringBuilder.Append(" ");
                                unlockText.StringBuilder.Append(LanguageExtender.Translate("TO_UNLOCK"));
                            }
                        }

                        if (currentIndex == levelSelectBar.LevelSelect.CurrentIndex)
                        {
                            // The selected cell's brightness pulses between 1.0 and 1.2 at 5
                            // radians per second, and the cell is raised by 20 units.
                            bgSelected.Diffuse = new Vector3(1.1f + 0.1f * (float)Math.Sin(Timer.DefaultTimer.TotalTimeSeconds * 5));
                            offset = 20;
                        }
                        else
                        {
                            bgSelected.Diffuse = Vector3.One;
                            offset = 0;
                        }

                        // Interpolate with factor 0.1 eases the Y translation toward the offset
                        // each frame instead of jumping to it.
                        Transform.Translation = new Vector3(0, GameMath.Interpolate(Transform.Translation.Y, offset, 0.1f), 0);
                    }
                    else
                    {
                        Visible = false;
                    }

                    base.DoUpdate();
                }
            }
        }
    }
}
