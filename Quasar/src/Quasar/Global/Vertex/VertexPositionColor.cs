/*
 * Pairs a position with a colour and declares the matching 16-byte GPU vertex layout, which XNA
 * draw calls read through IVertexType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Global.Vertex
{
    /// <summary>
    /// A vertex of lines and shapes drawn in a colour.
    /// </summary>
    public struct VertexPositionColor : IVertexType
    {
        public Vector3 Position;
        public Color Color;

        /// <summary>
        /// The colour element starts at byte 12, right after the three 4-byte floats of Position.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
