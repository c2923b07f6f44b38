/*
 * Shows floating money amounts where stage actions happen. The stage's action event writes the
 * amount into the next of four reusable text slots, along with a world start point and a
 * timestamp. Each update then fades the visible slots in and out while lifting them above their
 * projected point, and hides them after 1.5 seconds.
 */
using System;

using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Template;

namespace RedInvasionLP.Items.Game
{
    class SpentMoneyIndicatorItem : RenderItem
    {
        class TextData
        {
            public TextMesh text;
            public RenderItem item;
            public long showTime;
            public Vector3 startPoint;
        }

        /// <summary>
        /// A fixed pool of four slots; a fifth action inside the display time reuses the oldest
        /// slot.
        /// </summary>
        private TextData[] texts;
        private Camera stageCamera, hudCamera;
        private int nextText = 0;

        public SpentMoneyIndicatorItem(Stage stage, Camera stageCamera, Camera hudCamera)
        {
            stage.OnActionPerformed += new Action<Int2, int>(OnActionPerformed);
            
            this.stageCamera = stageCamera;
            this.hudCamera = hudCamera;

            texts = new TextData[4];
            for (int a = 0; a < 4; a++)
            {
                texts[a] = new TextData();
                texts[a].text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(1.25f, HorizontalAlignment.Right), 50, true);
                texts[a].item = new RenderItem(texts[a].text);
                texts[a].item.Visible = false;
                texts[a].showTime = 0;

                this.addChild(texts[a].item);
            }
        }

        private void OnActionPerformed(Int2 tilePosition, int money)
        {
            TextData td = texts[nextText];
            TextMesh tm = td.text;
            // Advances the ring index 0, 1, 2, 3 and then back to 0.
            nextText = (nextText + 1) % texts.Length;

            tm.StringBuilder.Length = 0;
            // A zero amount leaves the text empty, but the slot is still shown.
            if (money != 0)
            {
                tm.StringBuilder.AppendNumber(money, AppendNumberOptions.PositiveSign);
                tm.StringBuilder.Append('$');
            }
            // Tiles are 10 world units apart, and the text starts 8 units up.
            td.startPoint = new Vector3(tilePosition.X, 0, tilePosition.Y) * 10 + new Vector3(0, 8, 0);
            td.showTime = Timer.DefaultTimer.TotalTime;
            td.item.Visible = true;
        }

        protected override void DoUpdate()
        {
            for (int a = 0; a < texts.Length; a++)
            {
                TextData td = texts[a];
                if (td.item.Visible)
                {
                    // Given the 0.001 factor below, moveTime is in milliseconds: the text fades in
                    // for the first 750, fades out until 1500, then hides.
                    int moveTime = (int)(Timer.DefaultTimer.TotalTime - td.showTime);
                    if (moveTime > 1500)
                    {
                        td.item.Visible = false;
                        continue;
                    }
                    else
                    {
                        if (moveTime < 750)
                            td.text.Alpha = GameMath.Damping(td.text.Alpha, 1, 0.96f);
                        else
                            td.text.Alpha = GameMath.Damping(td.text.Alpha, 0, 0.94f);
                    }

                    Vector3 projected;
                    // The position only changes when the projection succeeds. At 70 units per
                    // second, the text is 70 units higher after one second.
                    if (Camera.TransformProjections(stageCamera, hudCamera, td.startPoint, out projected))
                        td.item.Transform.Translation = projected + new Vector3(0, moveTime * 0.001f * 70, 0);
                }
            }

            base.DoUpdate();
        }
    }
}
