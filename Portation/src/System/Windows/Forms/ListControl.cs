/*
 * Abstract base for list-style controls: subclasses must supply SelectedIndex, RefreshItem and
 * SetItemsCore, while the other hooks are virtual methods with empty bodies that subclasses may
 * override. DataSource is a plain stored property with no change notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Forms
{
    public abstract class ListControl : Control
    {
        protected ListControl()
        {
            
        }

        public virtual object DataSource { get; set; }

        public abstract int SelectedIndex
        {
            get;
            set;
        }

        protected virtual bool AllowSelection { get; }

        /// <summary>
        /// Overrides Control's handler with an empty body, so a binding-context change does nothing
        /// at this level.
        /// </summary>
        protected override void OnBindingContextChanged(EventArgs e)
        {
        }

        protected virtual void OnDataSourceChanged(EventArgs e)
        {
        }

        protected virtual void OnDisplayMemberChanged(EventArgs e)
        {
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
        }

        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
        }

        protected virtual void RefreshItems()
        {
        }

        protected virtual void SetItemCore(int index, object value)
        {
        }

        protected abstract void RefreshItem(int index);

        protected abstract void SetItemsCore(IList items);
    }
}
