/*
 * Mirrors a layout's controls and dialog as child elements, and resyncs on construction and on
 * every update. Controls new to the layout get an element from the layout's template. Each
 * element's visibility follows its control's visibility. Elements of controls no longer in the
 * layout are removed. The dialog node is rebuilt only when the layout's dialog object changes, so
 * a shown dialog keeps its node across frames.
 */
using System.Collections.Generic;

namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The element of a layout: it keeps an element for each of its controls and one for its dialog.
    /// </summary>
    public class LayoutElement : RenderItem
    {
        private Layout layout;
        /// <summary>
        /// One element per top-level control of the layout. Group controls are handled inside their
        /// group's element.
        /// </summary>
        private Dictionary<Control, Element> controlElements = new Dictionary<Control, Element>();
        /// <summary>
        /// The dialog the current dialogNode was made for, compared by reference with layout.Dialog
        /// to detect a change.
        /// </summary>
        private Dialog shownDialog;
        private DialogNode dialogNode;

        public LayoutElement(Layout layout)
        {
            this.layout = layout;
            Sync();
        }

        public Layout Layout { get { return layout; } }

        protected override void DoUpdate()
        {
            Sync();
            base.DoUpdate();
        }

        private void Sync()
        {
            // New controls are appended as children in the order the layout lists them.
            foreach (Control control in layout.Controls)
            {
                Element element;
                if (!controlElements.TryGetValue(control, out element))
                {
                    element = layout.Template.CreateControl(control);
                    controlElements.Add(control, element);
                    addChild(element);
                }
                // Copied on every update, so hiding a control takes effect on the next frame.
                element.Visible = control.Visible;
            }
            // Iterates a copy of the keys because entries are removed inside the loop.
            foreach (Control control in new List<Control>(controlElements.Keys))
            {
                if (!layout.Controls.Contains(control))
                {
                    removeChild(controlElements[control]);
                    controlElements.Remove(control);
                }
            }

            // A new dialog replaces the old node, and a closed one leaves no node.
            if (layout.Dialog != shownDialog)
            {
                if (dialogNode != null)
                    removeChild(dialogNode);
                shownDialog = layout.Dialog;
                // When the layout has no dialog, no node is made, so dialogNode stays null.
                dialogNode = shownDialog != null ? layout.Template.CreateDialog(layout, shownDialog) : null;
                if (dialogNode != null)
                    addChild(dialogNode);
            }
        }
    }
}
