// Stand-in for the Windows Forms designer's System.Drawing.Design.UITypeEditor, which .NET has only on Windows.
// The level editor's property editors derive from it; the game never opens them.
namespace System.Drawing.Design
{
    public class UITypeEditor
    {
    }
}
