/*
 * Shows one layout through a LayoutScene in the main pass, updates the layout before the base
 * frame work each loop, and disposes it with the section.
 */
using Quasar.GUI;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A section that shows a layout and hands it the input.
    /// </summary>
    public class GUISection : GameSection
    {
        private Layout layout;

        public GUISection(int id, Layout layout)
            : base(id)
        {
            this.layout = layout;
        }

        public Layout Layout { get { return layout; } }

        protected override void initScenes()
        {
            AddScene(new LayoutScene(layout), true);
        }

        public override void MainLoop()
        {
            layout.Update();
            base.MainLoop();
        }

        public override void Dispose()
        {
            // The layout is disposed here because the base class only clears its scenes.
            layout.Dispose();
            base.Dispose();
        }
    }
}
