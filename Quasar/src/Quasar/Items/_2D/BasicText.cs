/*
 * Wraps one TextMesh built from a font, draw properties and a capacity. The mesh is registered
 * with the item through addMesh, and Text reads and writes go straight to it.
 */
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;

namespace Quasar.Items._2D
{
    /// <summary>
    /// An item that shows one text.
    /// </summary>
    public class BasicText : RenderItem
    {
        private TextMesh textMesh;

        public BasicText(BitmapFont font, TextDrawProperties properties, int capacity)
        {
            textMesh = new TextMesh(font, properties, capacity, true);
            addMesh(textMesh);
        }

        public string Text { get { return textMesh.Text; } set { textMesh.Text = value; } }
    }
}
