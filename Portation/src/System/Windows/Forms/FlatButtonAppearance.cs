/*
 * Forwards flat-style appearance settings straight to the owning ButtonBase, so every read and
 * write acts on the owner; BorderSize is cast to int on read. MouseOverBackColor alone is stored
 * here and never reaches the owner.
 */
using System;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class FlatButtonAppearance
    {
        /// <summary>
        /// Every forwarding property dereferences this, so the constructor needs a non-null owner.
        /// </summary>
        private ButtonBase owner;

        public FlatButtonAppearance(ButtonBase owner)
        {
            this.owner = owner;
        }

        public int BorderSize 
        {
            get
            {
                return (int)owner.BorderSize;
            }
            set
            {
                owner.BorderSize = value;
            }
        }

        public Color BorderColor 
        {
            get
            {
                return owner.BorderColor;
            }
            set
            {
                owner.BorderColor = value;
            }
        }

        [Obsolete("Сохранено для обратной совместимости со старыми бинарниками.")]
        public Color MouseDownBackColor
        {
            get
            {
                return owner.MouseDownBackColor;
            }
            set
            {
                owner.MouseDownBackColor = value;
            }
        }

        [Obsolete("Сохранено для обратной совместимости со старыми бинарниками.")]
        public Color MouseOverBackColor { get; set; }
    }
}
