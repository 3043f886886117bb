using System;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    ///  Provides data for the <see cref='Control.KeyDown'/> or <see cref='Control.KeyUp'/> events.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {

        private bool _handled;
        private bool _suppressKeyPress;

        /// <summary>
        /// Keeps the full key value, key code plus modifier flags; Alt, Control, Shift, KeyCode and
        /// Modifiers are all masked out of it.
        /// </summary>
        public KeyEventArgs(Keys keyData)
        {
            KeyData = keyData;
        }

        /// <summary>
        ///  Gets a value indicating whether
        ///  the ALT key was pressed.
        /// </summary>
        public virtual bool Alt => (KeyData & Keys.Alt) == Keys.Alt;

        /// <summary>
        ///  Gets a value indicating whether
        ///  the CTRL key was pressed.
        /// </summary>
        public bool Control => (KeyData & Keys.Control) == Keys.Control;

        /// <summary>
        ///  Gets or
        ///  sets a value indicating whether the event was handled.
        /// </summary>
        public bool Handled
        {
            // Setting SuppressKeyPress makes Handled read true even if Handled was set false, so a
            // suppressed key is always reported as handled.
            get => _suppressKeyPress || _handled;
            set => _handled = value;
        }

        /// <summary>
        ///  Gets the keyboard code for a <see cref='Control.KeyDown'/> or
        ///  <see cref='Control.KeyUp'/> event.
        /// </summary>
        public Keys KeyCode => KeyData & Keys.KeyCode;

        /// <summary>
        ///  Gets the
        ///  keyboard value for a <see cref='Control.KeyDown'/> or
        ///  <see cref='Control.KeyUp'/> event.
        /// </summary>
        public int KeyValue => (int)KeyData & (int)Keys.KeyCode;

        /// <summary>
        ///  Gets the key data for a <see cref='Control.KeyDown'/> or <see cref='Control.KeyUp'/> event.
        /// </summary>
        public Keys KeyData
        {
            get;
        }

        /// <summary>
        ///  Gets the modifier flags for a <see cref='Control.KeyDown'/> or <see cref='Control.KeyUp'/> event.
        ///  The flags indicate which, if any, of the CTRL, SHIFT, and ALT keys were pressed.
        /// </summary>
        public Keys Modifiers => KeyData & Keys.Modifiers;

        /// <summary>
        ///  Gets a value indicating
        ///  whether the SHIFT key was pressed.
        /// </summary>
        public virtual bool Shift => (KeyData & Keys.Shift) == Keys.Shift;

        /// <summary>
        ///  Gets or sets a value indicating whether the key event should be passed
        ///  on to the underlying control.
        /// </summary>
        public bool SuppressKeyPress
        {
            // Clearing this flag only undoes the forced Handled; a value set through Handled
            // stays.
            get => _suppressKeyPress;
            set => _suppressKeyPress = value;
        }
    }
}
