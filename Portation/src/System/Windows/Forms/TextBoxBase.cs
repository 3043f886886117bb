/*
 * Abstract base declaring the WinForms text-editing surface: state properties, editing operations
 * and change hooks. Its members store plain values or do nothing. Behaviour comes from subclasses
 * overriding the virtual ones, as TextBox does for Text, TextLength, MaxLength, Mask, Multiline,
 * ReadOnly, SelectionStart and AppendText.
 */
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public abstract class TextBoxBase : Control
    {
        protected TextBoxBase()
        {
        }

        public override bool AutoSize { get; set; }
        public virtual bool ShortcutsEnabled { get; set; }
        public bool AcceptsTab { get; set; }
        public override ImageLayout BackgroundImageLayout { get; set; }
        public BorderStyle BorderStyle { get; set; }
        /// <summary>
        /// Get-only and never assigned, so it is always false.
        /// </summary>
        public bool CanUndo { get; }
        public bool HideSelection { get; set; }
        /// <summary>
        /// Stored apart from Text, so setting either one does not update the other.
        /// </summary>
        public string[] Lines { get; set; }
        public virtual int MaxLength { get; set; }
        public bool Modified { get; set; }
        /// <summary>
        /// TextBox overrides only the getter. There, a set still stores into this property, but
        /// reads return the constructor flag.
        /// </summary>
        public virtual bool Multiline { get; set; }
        public virtual bool ReadOnly { get; set; }
        public virtual string SelectedText { get; set; }
        public int PreferredHeight { get; }
        public virtual int SelectionStart { get; set; }
        public virtual int SelectionLength { get; set; }
        public bool WordWrap { get; set; }
        public virtual int TextLength { get; }
        public override string Text { get; set; }
        protected override bool DoubleBuffered { get; set; }
        protected override bool CanEnableIme { get; }
        protected override Size DefaultSize { get; }
        protected override ImeMode ImeModeBase { get; set; }
        public virtual string Mask { get; set; }

        /// <summary>
        /// Does nothing here. TextBox calls it before appending to its own view.
        /// </summary>
        public virtual void AppendText(string text)
        {
        }

        /// <summary>
        /// Clear, ClearUndo, Copy, Cut, DeselectAll and SelectAll change no state, Text included.
        /// </summary>
        public void Clear()
        {
        }

        public void ClearUndo()
        {
        }

        public void Copy()
        {
        }

        public void Cut()
        {
        }

        public void DeselectAll()
        {
        }

        public void SelectAll()
        {
        }

        /// <summary>
        /// These hooks do nothing. The matching properties' setters are auto-implemented and do not
        /// call them.
        /// </summary>
        protected virtual void OnAcceptsTabChanged(EventArgs e)
        {

        }

        protected virtual void OnBorderStyleChanged(EventArgs e)
        {

        }

        protected virtual void OnHideSelectionChanged(EventArgs e)
        {

        }

        protected virtual void OnModifiedChanged(EventArgs e)
        {

        }

        protected virtual void OnMultilineChanged(EventArgs e)
        {

        }

        protected virtual void OnReadOnlyChanged(EventArgs e)
        {

        }
    }
}
