using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GUI.Controls.GroupControls
{
    public enum GroupNavigateMode
    {
        Vertical,
        Horizontal,
        HorizontalVertical
    }

    public enum GroupHorizontalLayoutMode
    {
        Left,
        CenterFit
    }

    /// <summary>
    /// How the groups of an id are laid out and navigated.
    /// </summary>
    public class GroupConfiguration
    {
        /// <summary>
        /// Whether moving past the last control selects the first.
        /// </summary>
        public bool Loop { get; set; }

        public GroupNavigateMode NavigateMode { get; set; }

        /// <summary>
        /// Where the first control is centred.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// The room between two controls.
        /// </summary>
        public float Margin { get; set; }

        public GroupHorizontalLayoutMode HorizontalMode { get; set; }
    }

    /// <summary>
    /// The configurations of the groups by id.
    /// </summary>
    public class GroupConfigurationManager
    {
        /// <summary>
        /// One shared instance for all groups.
        /// </summary>
        private static GroupConfigurationManager config = new GroupConfigurationManager();
        private Dictionary<string, GroupConfiguration> configurations = new Dictionary<string, GroupConfiguration>();

        public static GroupConfigurationManager Config { get { return config; } }

        public void AddConfig(string id, GroupConfiguration configuration)
        {
            // A later config for the same id replaces the earlier one.
            configurations[id] = configuration;
        }

        /// <summary>
        /// The configuration of the id, or a plain one.
        /// </summary>
        public GroupConfiguration GetConfig(string id)
        {
            GroupConfiguration configuration;
            // A null or unknown id gets a new default each call: Loop false, Vertical, Position
            // zero, Margin 0, Left. Changes to it are not kept.
            return id != null && configurations.TryGetValue(id, out configuration) ? configuration : new GroupConfiguration();
        }
    }
}
