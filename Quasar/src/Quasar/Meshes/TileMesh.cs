using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Render;

namespace Quasar.Meshes
{
    /// <summary>
    /// A grid of tiles cut from a tile set texture. The grid hangs down from its origin: tile i is at column
    /// i % width, and its row i / width counts up from the lowest row.
    /// </summary>
    public class TileMesh : Mesh
    {
        /// <summary>
        /// The grid is size.X columns by size.Y rows; the constructor allocates one tile index for
        /// each cell.
        /// </summary>
        private Int2 size;
        private Vector2 tileSize;
        private Int2 tileSetSize;
        private int[] tileIndices;

        public int[] TileIndices { get { return tileIndices; } set { tileIndices = value; } }

        public TileMesh(Int2 size, Vector2 tileSize, Int2 tileSetSize, Texture2D tileSet)
        {
            this.size = size;
            this.tileSize = tileSize;
            this.tileSetSize = tileSetSize;
            // Every tile starts as tile 0 of the set. Draw visits every entry of TileIndices, so
            // the array's length decides how many tiles are drawn.
            tileIndices = new int[size.X * size.Y];
            Texture = tileSet;
        }

        public override void Draw(Matrix world, Vector4 color)
        {
            Color c = MeshColor(color);
            // Each tile covers this share of the set. For example, a set of 8×4 tiles gives uvSize
            // (0.125, 0.25).
            Vector2 uvSize = new Vector2(1f / tileSetSize.X, 1f / tileSetSize.Y);
            for (int i = 0; i < tileIndices.Length; i++)
            {
                float x = (i % size.X) * tileSize.X;
                // Rows start at -size.Y, so the top edge of the last row is at 0. For example,
                // with size (4, 3) and 16-pixel tiles, tile 5 is at x 16 and spans y from -32 to
                // -16.
                float y = (i / size.X - size.Y) * tileSize.Y;
                // The set is read row by row. With an 8-wide set, index 10 is column 2, row 1, so
                // its uv runs from (0.25, 0.25) to (0.375, 0.5).
                Vector2 uv = new Vector2(tileIndices[i] % tileSetSize.X, tileIndices[i] / tileSetSize.X) * uvSize;
                Renderer.AddQuad(PlanePoint(x, y), PlanePoint(x + tileSize.X, y), PlanePoint(x + tileSize.X, y + tileSize.Y), PlanePoint(x, y + tileSize.Y),
                    c, uv, uv + uvSize);
            }
            // All tiles go to the GPU in a single draw call.
            Renderer.Flush(world, Texture);
        }
    }
}
