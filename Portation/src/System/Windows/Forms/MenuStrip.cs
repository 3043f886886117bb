/*
 * A menu strip that adds nothing to ToolStrip and starts with an empty item collection.
 */
namespace System.Windows.Forms
{
    public class MenuStrip : ToolStrip
    {
        public MenuStrip()
        {
        }
    }
}
