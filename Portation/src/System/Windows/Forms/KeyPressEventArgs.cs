namespace System.Windows.Forms
{
    /// <summary>
    /// Carries the character of a key press; a handler sets Handled to stop it.
    /// </summary>
    public class KeyPressEventArgs : EventArgs
    {
        public KeyPressEventArgs(char keyChar)
        {
            KeyChar = keyChar;
        }

        public char KeyChar { get; set; }

        public bool Handled { get; set; }
    }
}
