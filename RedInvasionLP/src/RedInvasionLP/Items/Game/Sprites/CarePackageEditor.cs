using System.Drawing.Design;

namespace RedInvasionLP.Items.Game.Sprites
{
    /// <summary>
    /// The level editor's editor of a care package definition's description.
    /// </summary>
    class CarePackageEditor : UITypeEditor
    {
    }
}
