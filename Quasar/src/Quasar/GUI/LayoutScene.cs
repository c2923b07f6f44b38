using Quasar.Scenes;

namespace Quasar.GUI
{
    /// <summary>
    /// The scene that shows a layout with its template's elements.
    /// </summary>
    public class LayoutScene : Scene2D
    {
        private Layout layout;

        public Layout Layout { get { return layout; } }

        public LayoutScene(Layout layout)
        {
            this.layout = layout;
            // The element is made once here; it keeps itself in step with the layout on each
            // update.
            Add(layout.Template.CreateLayoutElement(layout));
        }
    }
}
