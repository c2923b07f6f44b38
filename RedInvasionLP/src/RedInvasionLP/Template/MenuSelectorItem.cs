using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;

namespace RedInvasionLP.Template
{
    /// <summary>
    /// A selector row of a menu: drawn like a menu button, with the current option at its right.
    /// </summary>
    public class MenuSelectorItem : MenuButtonItem
    {
        Selector selector;
        TextMesh option;

        public MenuSelectorItem(Selector selector)
            : base(selector)
        {
            this.selector = selector;
            option = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(HorizontalAlignment.Right), 30, true);
            // Right-aligned at 90% of the width, so a 200-wide selector puts it at x = 180.
            option.Offset = new Vector2(selector.Size.X * 0.9f, 6);
            textItem.addMesh(option);
        }

        protected override void DoUpdate()
        {
            // Rebuilt in place every update, so a CurrentText of "Hard" shows as "< Hard >".
            option.StringBuilder.Length = 0;
            option.StringBuilder.Append("< ");
            option.StringBuilder.Append(selector.CurrentText);
            option.StringBuilder.Append(" >");
            base.DoUpdate();
        }
    }
}
