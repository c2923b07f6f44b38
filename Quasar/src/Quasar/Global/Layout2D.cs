using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Splits boxes of the screen into smaller ones. A box is its centre and size, with Y going up.
    /// Horizontal layouts set their parts side by side; vertical ones stack them.
    /// </summary>
    public static class Layout2D
    {
        public struct LayoutData
        {
            public Vector2 position;
            public Vector2 size;

            public LayoutData(Vector2 position, Vector2 size)
            {
                this.position = position;
                this.size = size;
            }

            public LayoutData(Vector2 size)
                : this(Vector2.Zero, size)
            {
            }

            /// <summary>
            /// Y goes up, so the top edge is at position.Y plus half the height.
            /// </summary>
            public Vector2 TopLeft { get { return position + new Vector2(-size.X, size.Y) * 0.5f; } }

            public Vector2 BottomLeft { get { return position - size * 0.5f; } }

            public Vector2 Right { get { return position + new Vector2(size.X * 0.5f, 0); } }
        }

        private static LayoutData FromEdges(float left, float top, float right, float bottom)
        {
            // For example, left 0, top 10, right 4 and bottom 2 give centre (2, 6) and size (4,
            // 8).
            return new LayoutData(new Vector2(left + right, top + bottom) * 0.5f, new Vector2(right - left, top - bottom));
        }

        private static void Edges(LayoutData layout, out float left, out float top, out float right, out float bottom)
        {
            left = layout.position.X - layout.size.X * 0.5f;
            right = layout.position.X + layout.size.X * 0.5f;
            top = layout.position.Y + layout.size.Y * 0.5f;
            bottom = layout.position.Y - layout.size.Y * 0.5f;
        }

        /// <summary>
        /// A left part of the fixed width and a right part with the rest.
        /// </summary>
        public static void HorizontalFixedFloatLayout(LayoutData layout, float fixedSize, float margin, out LayoutData left, out LayoutData right)
        {
            float l, t, r, b;
            Edges(layout, out l, out t, out r, out b);
            // The margin comes out of the right part. For example, width 100 from x 0 with fixed
            // 30 and margin 10 gives a left part of 0–30 and a right part of 40–100.
            left = FromEdges(l, t, l + fixedSize, b);
            right = FromEdges(l + fixedSize + margin, t, r, b);
        }

        /// <summary>
        /// A top part of the fixed height and a bottom part with the rest.
        /// </summary>
        public static void VerticalFixedFloatLayout(LayoutData layout, float fixedSize, float margin, out LayoutData top, out LayoutData bottom)
        {
            float l, t, r, b;
            Edges(layout, out l, out t, out r, out b);
            // The fixed height is measured down from the top edge, and the margin sits below it.
            top = FromEdges(l, t, r, t - fixedSize);
            bottom = FromEdges(l, t - fixedSize - margin, r, b);
        }

        /// <summary>
        /// A bottom part of the fixed height (given first) under a part with the rest.
        /// </summary>
        public static void VerticalFloatFixedLayout(LayoutData layout, float fixedSize, float margin, out LayoutData bottom, out LayoutData top)
        {
            float l, t, r, b;
            Edges(layout, out l, out t, out r, out b);
            // The bottom part comes first in the outputs, though it is the lower one; the margin
            // sits above it.
            bottom = FromEdges(l, b + fixedSize, r, b);
            top = FromEdges(l, t, r, b + fixedSize + margin);
        }

        /// <summary>
        /// A top part of the given share of the height and a bottom part with the rest.
        /// </summary>
        public static void VerticalRelativeSizeLayout(LayoutData layout, float share, float margin, out LayoutData top, out LayoutData bottom)
        {
            // The share is of the height less one margin, so both parts and the margin fill the
            // box. For example, height 110, margin 10 and share 0.5 give 50, a gap of 10, then 50.
            VerticalFixedFloatLayout(layout, (layout.size.Y - margin) * share, margin, out top, out bottom);
        }

        public static void InsideBorderLayout(LayoutData layout, float border, out LayoutData inside)
        {
            // The border is taken from each side, so width 100 with border 5 becomes 90.
            inside = new LayoutData(layout.position, layout.size - new Vector2(border * 2));
        }

        /// <summary>
        /// The cell of the given index (row by row from the top left) of a grid of columns and rows.
        /// </summary>
        public static void GridLayout(LayoutData layout, int columns, int rows, float margin, int index, out LayoutData cell)
        {
            // All the gaps between cells come out first. For example, width 100, 3 columns and
            // margin 5 give cells (100 − 10) / 3 = 30 wide.
            Vector2 size = new Vector2((layout.size.X - margin * (columns - 1)) / columns, (layout.size.Y - margin * (rows - 1)) / rows);
            // Index 4 in 3 columns is column 1, row 1, one row down. An index past columns × rows
            // lands below the box.
            Vector2 topLeft = layout.TopLeft + new Vector2(index % columns, -(index / columns)) * (size + new Vector2(margin));
            cell = new LayoutData(topLeft + new Vector2(size.X, -size.Y) * 0.5f, size);
        }

        /// <summary>
        /// The largest box of the given width to height ratio centred in the layout.
        /// </summary>
        public static void KeepAspectRatio(LayoutData layout, float ratio, out LayoutData result)
        {
            Vector2 size = layout.size;
            // The ratio is width over height. For example, a 1600 by 720 box with ratio 16/9 keeps
            // its height and narrows to 1280.
            if (size.X > size.Y * ratio)
                size.X = size.Y * ratio;
            else
                size.Y = size.X / ratio;
            result = new LayoutData(layout.position, size);
        }
    }
}
