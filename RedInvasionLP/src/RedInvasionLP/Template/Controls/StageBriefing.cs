using System;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;

namespace RedInvasionLP.Template.Controls
{
    /// <summary>
    /// The briefing of a stage, shown before it starts (StageBriefingItem draws it); Start or A accepts it.
    /// </summary>
    class StageBriefing : InteractiveControl
    {
        public const string Type = "StageBriefing";

        /// <summary>
        /// Raised on every update in which MenuInteract reports; this control has no enabled flag.
        /// </summary>
        public event Action OnInteract;

        public StageBriefing(Layout layout)
            : base(layout)
        {
        }

        public override string ControlType { get { return Type; } }

        /// <summary>
        /// Never claims a click, so only menu input accepts the briefing.
        /// </summary>
        public override bool CheckClick(ClickType type, Vector2 position)
        {
            return false;
        }

        public override void Update()
        {
            if (InputManager.MenuInteract() && OnInteract != null)
                OnInteract();
        }
    }
}
