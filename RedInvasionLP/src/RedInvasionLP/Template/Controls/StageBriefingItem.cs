/*
 * Draws a full-screen stage briefing for the current campaign level. The top-left panel holds
 * world and level numbers and a rotating wireframe sphere; the top-right panel holds starting
 * money, lives and wave count. A lower panel holds the briefing text and the objectives. The
 * constructor cuts the screen into nested LayoutData boxes and adds meshes, then starts the voice
 * audio. Under the engine render lock it builds a separate scene and render process that draw the
 * sphere into a 128x128 target, shown as a textured rectangle. Each DoUpdate follows the owning
 * briefing's visibility, spins the sphere and reveals the text over a fixed span with a looping
 * typing sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.Global;
using Quasar.GameUtils.Game;
using LayoutData = Quasar.Global.Layout2D.LayoutData;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.Shaders;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.GameUtils.Sections;
using Quasar.Language;
using Quasar.Render;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using RedInvasionLP.Logic.Mode.Campaign;

namespace RedInvasionLP.Template.Controls
{
    #region StageBriefingItem class
    class StageBriefingItem : RenderItem
    {
        #region Fields
        /// <summary>
        /// Owner whose Visible flag drives, in DoUpdate, this item's visibility, the sphere render
        /// process and the sounds.
        /// </summary>
        private StageBriefing briefing;
        /// <summary>
        /// Full briefing text; briefingText displays a growing prefix of it.
        /// </summary>
        private string briefingString;
        private TextBoxMesh briefingText;
        /// <summary>
        /// Time the reveal started, in Timer.DefaultTimer.TotalTime units. It is -1 until set near
        /// the end of the constructor, and DoUpdate reveals nothing while it is negative.
        /// </summary>
        private long startTime;
        /// <summary>
        /// The sphere has its own scene, item and process; the process renders that scene into an
        /// off-screen target, which a rectangle mesh then draws inside the HUD.
        /// </summary>
        private Scene sphereScene;
        private RenderProcess sphereProcess;
        private RenderItem sphereItem;
        /// <summary>
        /// Looped while text is still being revealed; stopped when the reveal completes or the
        /// briefing is hidden.
        /// </summary>
        private SimpleAudio typingSound;
        /// <summary>
        /// Three briefing voice clips grouped together. They are started once in the constructor
        /// and stopped whenever the briefing is hidden.
        /// </summary>
        private GroupedAudio voiceSound;
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the extra resources this item created, then the base. Each field is nulled so a
        /// second Dispose skips it.
        /// </summary>
        public override void Dispose()
        {
            if (sphereProcess != null)
            {
                sphereProcess.Dispose();
                sphereProcess = null;
            }
            if (sphereScene != null)
            {
                sphereScene.Dispose();
                sphereScene = null;
            }
            if (typingSound != null)
            {
                typingSound.Dispose();
                typingSound = null;
            }
            if (voiceSound != null)
            {
                voiceSound.Dispose();
                voiceSound = null;
            }
            base.Dispose();
        }
        #endregion

        #region Constructor
        public StageBriefingItem(StageBriefing briefing)
        {
            this.briefing = briefing;
            this.startTime = -1;

            this.typingSound = new SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Typing"]);
            this.typingSound.Loop = true;
            this.typingSound.Volume = 0.5f;

            this.voiceSound = new GroupedAudio();
            this.voiceSound.AddAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/Briefing1"]);
            this.voiceSound.AddAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/Briefing2"]);
            this.voiceSound.AddAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Voices/Briefing3"]);

            LayoutData layout = new LayoutData(Vector2.Zero, new Vector2(GameTemplate.GAMESIZEX, GameTemplate.GAMESIZEY));
            LayoutData topBoxes;
            LayoutData briefingBox;
            // Splits the screen into a fixed 225-unit part (topBoxes) and a part taking the rest
            // (briefingBox), with a 10-unit gap. topBoxes is then cut into two halves.
            Layout2D.HorizontalFixedFloatLayout(layout, 225, 10, out topBoxes, out briefingBox);
            LayoutData lefttopBoxes;
            LayoutData righttopBoxes;
            Layout2D.VerticalRelativeSizeLayout(topBoxes, 0.5f, 10, out lefttopBoxes, out righttopBoxes);

            // The cast result is used without a null check, so the game's persistent data must be
            // campaign data when a briefing is built.
            CampaignPersistentGameData data = GameManager.PersistentData as CampaignPersistentGameData;

            HUDRectangle lefttopRect = new HUDRectangle(lefttopBoxes);
            addMesh(lefttopRect);
            HUDRectangle righttopRect = new HUDRectangle(righttopBoxes);
            addMesh(righttopRect);
            HUDRectangle briefingRect = new HUDRectangle(briefingBox);
            addMesh(briefingRect);

            // Frames go on the outer boxes first; each box is then shrunk by 20 so its content
            // sits inside its frame.
            Layout2D.InsideBorderLayout(lefttopBoxes, 20f, out lefttopBoxes);

            LayoutData worldLayoutTitle;
            LayoutData levelLayoutTitle;
            // worldLayoutTitle gets 90 units for both text rows. levelLayoutTitle gets the rest
            // and later becomes the sphere's on-screen area. AddDetailRectangle frames each box
            // and shrinks it by a further 10.
            Layout2D.VerticalFixedFloatLayout(lefttopBoxes, 90, 15, out worldLayoutTitle, out levelLayoutTitle);
            AddDetailRectangle(ref worldLayoutTitle);
            AddDetailRectangle(ref levelLayoutTitle);

            LayoutData worldLayout;
            LayoutData levelLayout;
            Layout2D.VerticalRelativeSizeLayout(worldLayoutTitle, 0.5f, 15, out worldLayout, out levelLayout);

            TextBoxMesh worldTitle = CreateTitle(worldLayout, LanguageExtender.Translate("WORLD"));
            addMesh(worldTitle);
            TextBoxMesh levelTitle = CreateTitle(levelLayout, LanguageExtender.Translate("LEVEL"));
            addMesh(levelTitle);

            // Indices are zero-based, so world index 0 displays as 1.
            TextBoxMesh worldValue = CreateValue(worldLayout, HorizontalAlignment.Center, (data.CurrentWorld.Index + 1).ToString());
            addMesh(worldValue);
            TextBoxMesh levelValue = CreateValue(levelLayout, HorizontalAlignment.Center, (data.CurrentLevel.Index + 1).ToString());
            addMesh(levelValue);

            Layout2D.InsideBorderLayout(righttopBoxes, 20f, out righttopBoxes);

            LayoutData[] rightTopLayout = new LayoutData[3];
            LayoutData[] rightTopLayoutTitle = new LayoutData[3];
            LayoutData[] rightTopLayoutValue = new LayoutData[3];
            // Three grid cells 15 apart hold money, lives and waves. Each cell is framed, then
            // split into two cells, with the title in the first and the value in the second.
            Layout2D.GridLayout(righttopBoxes, 1, 3, 15f, 0, out rightTopLayout[0]);
            Layout2D.GridLayout(righttopBoxes, 1, 3, 15f, 1, out rightTopLayout[1]);
            Layout2D.GridLayout(righttopBoxes, 1, 3, 15f, 2, out rightTopLayout[2]);

            AddDetailRectangle(ref rightTopLayout[0]);
            AddDetailRectangle(ref rightTopLayout[1]);
            AddDetailRectangle(ref rightTopLayout[2]);

            Layout2D.GridLayout(rightTopLayout[0], 1, 2, 0f, 0, out rightTopLayoutTitle[0]);
            Layout2D.GridLayout(rightTopLayout[0], 1, 2, 0f, 1, out rightTopLayoutValue[0]);
            Layout2D.GridLayout(rightTopLayout[1], 1, 2, 0f, 0, out rightTopLayoutTitle[1]);
            Layout2D.GridLayout(rightTopLayout[1], 1, 2, 0f, 1, out rightTopLayoutValue[1]);
            Layout2D.GridLayout(rightTopLayout[2], 1, 2, 0f, 0, out rightTopLayoutTitle[2]);
            Layout2D.GridLayout(rightTopLayout[2], 1, 2, 0f, 1, out rightTopLayoutValue[2]);

            addMesh(CreateTitle(rightTopLayoutTitle[0], LanguageExtender.Translate("MONEY")));
            addMesh(CreateValue(rightTopLayoutValue[0], HorizontalAlignment.Left, data.CurrentLevel.InitialMoney.ToString()));
            addMesh(CreateTitle(rightTopLayoutTitle[1], LanguageExtender.Translate("LIVES")));
            addMesh(CreateValue(rightTopLayoutValue[1], HorizontalAlignment.Left, data.CurrentLevel.InitialLives.ToString()));
            addMesh(CreateTitle(rightTopLayoutTitle[2], LanguageExtender.Translate("WAVES")));
            addMesh(CreateValue(rightTopLayoutValue[2], HorizontalAlignment.Left, data.CurrentLevel.Waves.Count.ToString()));

            Layout2D.InsideBorderLayout(briefingBox, 20f, out briefingBox);

            LayoutData briefingTextBox;
            LayoutData objectivesBox;
            LayoutData[] briefingDataLayout = new LayoutData[5];

            // The briefing area splits into a 300-unit text part and an objectives part. The
            // objectives part then gives up a fixed 45-unit slice, briefingDataLayout[4], which
            // holds the OK hint.
            Layout2D.VerticalFixedFloatLayout(briefingBox, 300, 15, out briefingTextBox, out objectivesBox);
            Layout2D.VerticalFloatFixedLayout(objectivesBox, 45, 0, out briefingDataLayout[4], out objectivesBox);
            AddDetailRectangle(ref briefingTextBox);
            AddDetailRectangle(ref objectivesBox);

            LayoutData briefingDataText, briefingDataTitle;
            // A 32-unit slice for the BRIEFING title; the rest holds the revealed text.
            Layout2D.VerticalFixedFloatLayout(briefingTextBox, 32, 0f, out briefingDataTitle, out briefingDataText);

            addMesh(CreateTitle(briefingDataTitle, LanguageExtender.Translate("BRIEFING")));

            briefingString = data.CurrentLevel.BriefingText;
            // The builder is sized to the full briefing length up front, so DoUpdate can rewrite
            // the prefix every frame without growing the buffer.
            briefingText = new TextBoxMesh(
                BitmapFontManager.Fonts["HUD_Small"],
                new TextBoxDrawProperties(HorizontalAlignment.Left, briefingDataText, 0.9f, VerticalAlignment.Top),
                briefingString.Length, true);
            briefingText.LineSpacing = 1.15f;
            briefingText.StringBuilder.EnsureCapacity(briefingString.Length);
            addMesh(briefingText);

            LayoutData objectiveLayout;
            // Five grid cells in order: primary title, primary description, secondary title, then
            // the lives and money medal requirements formatted into their texts.
            Layout2D.GridLayout(objectivesBox, 1, 5, 0f, 0, out objectiveLayout);
            addMesh(CreateTitle(objectiveLayout, LanguageExtender.Translate("PRIMARY_OBJECTIVE")));
            Layout2D.GridLayout(objectivesBox, 1, 5, 0f, 1, out objectiveLayout);
            addMesh(CreateValue(objectiveLayout, HorizontalAlignment.Left, (char)1014 + " " +
                LanguageExtender.Translate("PRIMARY_OBJECTIVE_DESC")));
            Layout2D.GridLayout(objectivesBox, 1, 5, 0f, 2, out objectiveLayout);
            addMesh(CreateTitle(objectiveLayout, LanguageExtender.Translate("SECONDARY_OBJECTIVES")));
            Layout2D.GridLayout(objectivesBox, 1, 5, 0f, 3, out objectiveLayout);
            addMesh(CreateValue(objectiveLayout, HorizontalAlignment.Left, (char)1014 + " " +
                string.Format(LanguageExtender.Translate("SECONDARY_OBJECTIVE_1_{0}"), data.CurrentLevel.LivesMedalRequirement)));
            Layout2D.GridLayout(objectivesBox, 1, 5, 0f, 4, out objectiveLayout);
            addMesh(CreateValue(objectiveLayout, HorizontalAlignment.Left, (char)1014 + " " +
                string.Format(LanguageExtender.Translate("SECONDARY_OBJECTIVE_2_{0}"), data.CurrentLevel.MoneyMedalRequirement)));

            TextBoxMesh infoTextBox = new TextBoxMesh(
                GameTemplate.StandardFont,
                new TextBoxDrawProperties(HorizontalAlignment.Right, briefingDataLayout[4], 0.8f, VerticalAlignment.Bottom),
                32, false);
            infoTextBox.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Start) + " " + LanguageExtender.Translate("OK");
            addMesh(infoTextBox);

            // The reveal clock and the voice start only after every mesh exists; DoUpdate measures
            // the reveal from this moment.
            this.startTime = Timer.DefaultTimer.TotalTime;
            this.voiceSound.Start();

            // The render target is created, and the sphere scene and process are registered with
            // the current section, while the engine render lock is held. The current section must
            // be a Section, because the cast result is used directly.
            lock (Engine.Instance.RenderLock)
            {
                RenderTarget2D renderTarget = RenderPass2D.CreateRenderTarget(new Vector2(128, 128));
                this.sphereScene = new Scene();
                // The aspect ratio comes from the on-screen box the square target is later
                // stretched into. A box of 300x150 gives an aspect of 2, so the sphere still looks
                // round after stretching.
                this.sphereScene.Camera = new SphereCamera(levelLayoutTitle.size);
                this.sphereScene.Add(sphereScene.Camera);

                XMesh mesh = new XMesh("RISphere");
                mesh.Shader = ShaderManager.Shaders["Wireframe"];
                mesh.Diffuse = new Vector3(0, 1, 0);
                this.sphereItem = new RenderItem(mesh);
                this.sphereScene.Add(sphereItem);

                this.sphereProcess = new RenderProcess(renderTarget, sphereScene);
                // Color is cleared to fully transparent and depth is cleared on every pass, so
                // only the wireframe shows over the panel beneath.
                this.sphereProcess.FinalRenderPass.MustClearColor = true;
                this.sphereProcess.FinalRenderPass.BackgroundColor = new Color(0, 0, 0, 0);
                this.sphereProcess.FinalRenderPass.MustClearDepth = true;

                (BaseGame.Instance.CurrentGameSection as Section).AddScene(this.sphereScene, false);
                (BaseGame.Instance.CurrentGameSection as Section).AddExtraRenderProcess(this.sphereProcess);
            }

            // Draws the off-screen sphere texture into the box left after levelLayoutTitle was
            // framed.
            Sized2DRectangleMesh renderRect = new Sized2DRectangleMesh(levelLayoutTitle, sphereProcess.RenderTarget);
            addMesh(renderRect);
        }

        /// <summary>
        /// Titles use the HUD_Small font in a fixed accent color, top-left aligned, with a size
        /// argument of 42. CreateValue instead uses 256, line spacing 1.2 and an alignment chosen
        /// by the caller.
        /// </summary>
        private TextBoxMesh CreateTitle(LayoutData layout, string text)
        {
            TextBoxMesh textBox = new TextBoxMesh(
                BitmapFontManager.Fonts["HUD_Small"],
                new TextBoxDrawProperties(HorizontalAlignment.Left, layout, 0.9f, VerticalAlignment.Top),
                42, false);
            textBox.Text = text;
            textBox.Diffuse = GameMath.RGBToVector(255, 186, 1);
            return textBox;
        }

        private TextBoxMesh CreateValue(LayoutData layout, HorizontalAlignment alignment, string text)
        {
            TextBoxMesh textBox = new TextBoxMesh(
                BitmapFontManager.Fonts["HUD_Small"],
                new TextBoxDrawProperties(alignment, layout, 0.9f, VerticalAlignment.Top),
                256, false);
            textBox.Text = text;
            textBox.LineSpacing = 1.2f;
            return textBox;
        }

        /// <summary>
        /// Adds a frame on the given box, then shrinks the caller's box by 10 through ref, so
        /// anything placed afterwards lands inside the frame.
        /// </summary>
        private void AddDetailRectangle(ref LayoutData layout)
        {
            HUDDetailRectangle detailRectangle = new HUDDetailRectangle(layout);
            addMesh(detailRectangle);
            Layout2D.InsideBorderLayout(layout, 10, out layout);
        }
        #endregion

        #region DoUpdate
        protected override void DoUpdate()
        {
            // Visibility is copied from the owning briefing on every update. The sphere process
            // runs only while the briefing is visible, so the off-screen render stops when it is
            // hidden.
            sphereProcess.Enabled = Visible = briefing.Visible;
            if (Visible)
            {
                // The angle grows by 0.25 radians per second of total time, so one full turn takes
                // about 25 seconds (2π / 0.25 ≈ 25.1).
                sphereItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, Timer.DefaultTimer.TotalTimeSeconds * 0.25f);
            }
            if (Visible && startTime >= 0)
            {
                // Fraction of the 3000-unit reveal span that has elapsed, clamped to 0..1. At 1500
                // units a 200-character briefing shows 100 characters; from 3000 on, the whole
                // text shows.
                float percent = GameMath.Clamp(0, 1, (Timer.DefaultTimer.TotalTime - startTime) / 3000.0f);
                // While the prefix is shorter than the full text, it is rebuilt from scratch each
                // update and the typing loop is kept running. Once it reaches full length, the
                // builder is left as it is and the loop stops.
                if (briefingText.StringBuilder.Length < briefingString.Length)
                {
                    briefingText.StringBuilder.Length = 0;
                    briefingText.StringBuilder.Append(briefingString, 0, (int)(briefingString.Length * percent));
                    typingSound.Start();
                }
                else
                {
                    typingSound.Stop();
                }
            }
            else
            {
                // Hidden, or not yet started: both sounds stop. The voice is started only in the
                // constructor, so it does not resume when the briefing becomes visible again.
                typingSound.Stop();
                voiceSound.Stop();
            }

            base.DoUpdate();
        }
        #endregion

        /// <summary>
        /// Fixed camera on the +X axis, 2.7 units from the origin, looking at the origin with Y up.
        /// It has a 45 degree field of view, near plane 0.1 and far plane 10000, and its aspect
        /// comes from the given on-screen size.
        /// </summary>
        private class SphereCamera : Camera
        {
            public SphereCamera(Vector2 size)
            {
                this.projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, size.X / size.Y, 0.1f, 10000);
                this.cameraTransform.Matrix = Matrix.CreateLookAt(new Vector3(2.7f, 0, 0), Vector3.Zero, Vector3.Up);
            }
        }
    }
    #endregion
}
