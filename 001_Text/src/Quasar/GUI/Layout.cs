namespace Quasar.GUI
{
    /// <summary>
    /// A screen of the menus.
    /// </summary>
    public class Layout
    {
        public void ShowMessage(string title, string text)
        {
        }
    }
}
