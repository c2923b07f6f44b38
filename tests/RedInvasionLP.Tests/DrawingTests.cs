/*
 * Renders scenes offscreen through TestHost.Draw and checks the returned pixel array, indexed as y
 * * width + x. One test draws a 2D rectangle and text, and the other draws a stage scene of a
 * shipped level after running it for some frames.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Scenes;
using RedInvasionLP.Scenes;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class DrawingTests
    {
        [Fact]
        public void Scene2DDrawsRectangleAndTextWhereTheyBelong()
        {
            var scene = new Scene2D();
            var rectangle = new Sized2DRectangleMesh(new Vector2(200, 100), new Vector3(1, 0, 0));
            rectangle.Offset = new Vector2(-300, 0);
            var text = new TextMesh(BitmapFontManager.Fonts["Standard"], new TextDrawProperties(new Vector2(300, 0), HorizontalAlignment.Center), 16);
            text.Text = "WAVE";
            var item = new RenderItem(rectangle);
            item.addMesh(text);
            scene.Add(item);

            int width;
            var pixels = TestHost.Draw(scene, out width);

            // The sampled points put the scene's origin at pixel (640, 360). The rectangle's −300
            // offset then lands at x 340, which is red, while x 100 lies outside its 200-pixel
            // width and is black.
            Assert.Equal(new Color(255, 0, 0), pixels[360 * width + 340]);
            Assert.Equal(Color.Black, pixels[360 * width + 100]);
            int lit = 0;
            for (int y = 345; y < 375; y++)
                for (int x = 900; x < 1000; x++)
                    if (pixels[y * width + x].R > 128)
                        lit++;
            // The text at +300 lands around x 940. Within the 30 × 100 band of 3,000 pixels, 50 to
            // 2000 bright pixels means glyphs were drawn, but not a filled block.
            Assert.InRange(lit, 50, 2000);
        }

        [Fact]
        public void StageSceneDrawsAShippedLevel()
        {
            var device = TestHost.Device;
            var game = new StageDriver(0, 0);
            var scene = new StageScene(game.Stage);
            // The stage runs 30 frames before scene.Update, so the scene draws the level's objects
            // rather than an empty start.
            game.Frames(30);
            scene.Update();
            int width;
            var pixels = TestHost.Draw(scene, out width);
            // This checks only that some mostly green and some mostly blue pixels appear, not
            // where they are.
            Assert.Contains(pixels, p => p.G > p.R + 30 && p.G > p.B + 30);
            Assert.Contains(pixels, p => p.B > p.G + 30 && p.B > p.R + 30);
        }
    }
}
