namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The element of a dialog, shown over its layout while it waits for an answer.
    /// </summary>
    public class DialogNode : RenderItem
    {
        private Dialog dialog;

        public DialogNode(Dialog dialog)
        {
            // Holds the dialog whose title, text and options the node shows.
            this.dialog = dialog;
        }

        public Dialog Dialog { get { return dialog; } }
    }
}
