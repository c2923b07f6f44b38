using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;

namespace Quasar.GUI
{
    /// <summary>
    /// The answers a dialog offers.
    /// </summary>
    [Flags]
    public enum DialogOptions
    {
        Accept = 1,
        Cancel = 2,
        Yes = 4,
        No = 8,
        /// <summary>
        /// OK is the same as Accept, and Yes_No the same as YesNo.
        /// </summary>
        OK = Accept,
        YesNo = Yes | No,
        Yes_No = YesNo
    }

    public enum DialogResult
    {
        Accept,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// A question over a layout; it takes the layout's input until a player answers it: A (or Start) accepts
    /// (yes), B (or Back) cancels (no); a dialog with one answer gives it to either.
    /// </summary>
    public class Dialog
    {
        private Layout layout;
        private Action<DialogResult, PlayerIndex> callback;

        public Dialog(Layout layout, string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> callback)
        {
            this.layout = layout;
            Title = title;
            Text = text;
            Options = options;
            this.callback = callback;
        }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public DialogOptions Options { get; private set; }

        public void Update()
        {
            PlayerIndex who;
            bool yes = (Options & DialogOptions.Yes) != 0;
            // With Yes offered, A answers Yes; otherwise it answers Accept, if that is offered.
            if (InputManager.MenuPressed(out who, Buttons.A, Buttons.Start) && (yes || (Options & DialogOptions.Accept) != 0))
                Answer(yes ? DialogResult.Yes : DialogResult.Accept, who);
            else if (InputManager.MenuPressed(out who, Buttons.B, Buttons.Back, Buttons.A, Buttons.Start))
            {
                // No comes before Cancel; with neither, B gives the positive answer, so an OK
                // dialog answers Accept to B as well.
                if ((Options & DialogOptions.No) != 0)
                    Answer(DialogResult.No, who);
                else if ((Options & DialogOptions.Cancel) != 0)
                    Answer(DialogResult.Cancel, who);
                else
                    Answer(yes ? DialogResult.Yes : DialogResult.Accept, who);
            }
        }

        private void Answer(DialogResult result, PlayerIndex who)
        {
            // Closed before the callback runs, so the callback sees the layout without this
            // dialog.
            layout.CloseDialog(this);
            if (callback != null)
                callback(result, who);
        }
    }
}
