/*
 * Handler signatures for mouse, scroll, owner-draw, paint, tab-cancel, form closing and form
 * closed events; Form raises FormClosing and FormClosed through the last two.
 */
namespace System.Windows.Forms
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

    public delegate void DrawItemEventHandler(object sender, DrawItemEventArgs e);

    public delegate void PaintEventHandler(object sender, PaintEventArgs e);

    public delegate void TabControlCancelEventHandler(object sender, TabControlCancelEventArgs e);

    public delegate void FormClosingEventHandler(object sender, FormClosingEventArgs e);

    public delegate void FormClosedEventHandler(object sender, FormClosedEventArgs e);
}
