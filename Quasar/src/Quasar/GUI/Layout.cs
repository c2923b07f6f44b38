using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;

namespace Quasar.GUI
{
    /// <summary>
    /// A screen of the menus: a title, controls, the control that takes the input, and the dialog over them.
    /// Its template makes what it looks like.
    /// </summary>
    public class Layout : IDisposable
    {
        #region Fields

        private List<Control> controls = new List<Control>();
        private Template template;
        private Dialog dialog;

        #endregion

        public Layout(string id, string title, string template)
        {
            Id = id;
            Title = title;
            // A null name gives the first template added; an unknown name throws from the
            // dictionary.
            this.template = TemplateManager.Templates[template];
        }

        #region Properties

        public string Id { get; private set; }

        public string Title { get; set; }

        public Template Template { get { return template; } }

        public List<Control> Controls { get { return controls; } }

        /// <summary>
        /// The control that takes the input; the first interactive control added, unless set.
        /// </summary>
        public InteractiveControl ActiveControl { get; set; }

        /// <summary>
        /// The dialog over the layout, or null.
        /// </summary>
        public Dialog Dialog { get { return dialog; } }

        /// <summary>
        /// Raised when a player cancels the layout (B where the control does not handle it); true when handled.
        /// </summary>
        public event Func<Layout, PlayerIndex, bool> OnCancel;

        #endregion

        #region Controls

        public void AddControl(Control control)
        {
            controls.Add(control);
            // Only the first interactive control becomes active by itself; later ones never
            // replace it.
            if (ActiveControl == null && control is InteractiveControl)
                ActiveControl = (InteractiveControl)control;
        }

        public Button AddButton(Group group, string id, string text, Action<Button, PlayerIndex> onInteraction)
        {
            Button button = new Button(this, group, id, text);
            if (onInteraction != null)
                button.OnInteraction += onInteraction;
            // The button joins the group, not this list, so GetControl and the elements find it
            // only if the group is among the layout's controls.
            group.Add(button);
            return button;
        }

        public Selector AddSelector(Group group, string id, string text)
        {
            return AddSelector(group, id, text, false);
        }

        public Selector AddSelector(Group group, string id, string text, bool loop)
        {
            Selector selector = new Selector(this, group, id, text, loop);
            group.Add(selector);
            return selector;
        }

        /// <summary>
        /// The control at the path: its id, or its group's id, a slash and its id.
        /// </summary>
        public Control GetControl(string path)
        {
            // The first match in list order wins; each control's Find resolves the path itself.
            foreach (Control control in controls)
            {
                Control found = control.Find(path);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void Remove(string path)
        {
            Control control = GetControl(path);
            if (control == null)
                return;
            // A group control lives in its group's list, not the layout's, so it is taken out
            // there.
            if (control is GroupControl)
                ((GroupControl)control).Group.Remove((GroupControl)control);
            else
                controls.Remove(control);
            // No other control is picked, so Update hands input to nobody until ActiveControl is
            // set again.
            if (ActiveControl == control)
                ActiveControl = null;
            // Called after the control has been taken out of its list.
            control.Removed();
        }

        #endregion

        #region Dialogs

        public void ShowDialog(string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> callback)
        {
            // Replaces any open dialog at once; nothing here calls the callback of the one it
            // replaces.
            dialog = new Dialog(this, title, text, options, callback);
        }

        public void ShowMessage(string title, string text)
        {
            // A message has a single Accept option and no callback.
            ShowDialog(title, text, DialogOptions.Accept, null);
        }

        internal void CloseDialog(Dialog answered)
        {
            // Only the dialog shown is closed, so an answer from a dialog that was already
            // replaced leaves the new one open.
            if (dialog == answered)
                dialog = null;
        }

        #endregion

        /// <summary>
        /// Hands the input to the dialog, or else to the active control.
        /// </summary>
        public virtual void Update()
        {
            // While a dialog is open the controls get no input.
            if (dialog != null)
                dialog.Update();
            else if (ActiveControl != null)
                ActiveControl.Update();
        }

        internal bool Cancel(PlayerIndex who)
        {
            // Handlers run in order until one returns true, and the rest are skipped; with none,
            // or none handling it, the result is false.
            if (OnCancel != null)
                foreach (Func<Layout, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                    if (handler(this, who))
                        return true;
            return false;
        }

        public virtual void Dispose()
        {
        }
    }
}
