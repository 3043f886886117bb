using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Rectangle = Xamarin.Forms.Rectangle;
using View = Xamarin.Forms.View;

namespace System.Windows.Forms
{
    /// <summary>
    /// Base of every control. It is not a view itself: it owns Xamarin.Forms views. View is the
    /// view placed in the parent, ViewChildren is where child controls' views go, and InnerViews
    /// lists the parts a control is built from. Bounds are given in the parent's coordinates and
    /// reach the view as its absolute layout bounds and size requests.
    /// </summary>
    public class Control : IDisposable
    {
        private View defaultView;
        private ControlCollection controls;
        private Control parent;
        private Label hint;

        private string text;
        private Color backColor = Color.Default;
        private Portation.Font fontInternal = Portation.Font.Default;
        private Color foreColorInternal = Color.Default;

        private int left;
        private int top;
        /// <summary>
        /// -1 means not set: the size then comes from the laid-out view, or from DefaultSize.
        /// </summary>
        private int width = -1;
        private int height = -1;

        private bool focusAttached;
        private bool tapAttached;
        private bool swipeAttached;

        private EventHandler swiped;
        private EventHandler click;
        private EventHandler doubleClick;

        public Control()
        {
        }

        #region Views

        /// <summary>
        /// Controls that hold other controls and do not override View get an absolute layout, so
        /// children are placed by their bounds.
        /// </summary>
        public virtual View View => defaultView ?? (defaultView = new AbsoluteLayout());

        /// <summary>
        /// Children of the view itself when it is a layout; null for views that take no children.
        /// </summary>
        public virtual IList<View> ViewChildren => (View as Layout<View>)?.Children;

        protected IList<View> InnerViews { get; } = new List<View>();

        #endregion

        #region Appearance

        public virtual string Text
        {
            get => text;
            set
            {
                if (text != value)
                {
                    text = value;
                    OnTextChanged(EventArgs.Empty);
                }
            }
        }

        public virtual Color BackColor
        {
            get => backColor;
            set
            {
                backColor = value;
                if (View != null)
                    View.BackgroundColor = value;
            }
        }

        public virtual ImageSource BackgroundImage { get; set; }
        public virtual ImageLayout BackgroundImageLayout { get; set; }

        /// <summary>
        /// Controls with a text part override these two to write into it.
        /// </summary>
        protected virtual Portation.Font FontInternal
        {
            get => fontInternal;
            set => fontInternal = value;
        }

        protected virtual Color ForeColorInternal
        {
            get => foreColorInternal;
            set => foreColorInternal = value;
        }

        public Portation.Font Font
        {
            get => FontInternal;
            set => FontInternal = value;
        }

        public Color ForeColor
        {
            get => ForeColorInternal;
            set => ForeColorInternal = value;
        }

        public bool Visible
        {
            get => View?.IsVisible ?? false;
            set
            {
                if (View != null && View.IsVisible != value)
                {
                    View.IsVisible = value;
                    OnVisibleChanged(EventArgs.Empty);
                }
            }
        }

        public bool Enabled
        {
            get => View?.IsEnabled ?? false;
            set
            {
                if (View != null && View.IsEnabled != value)
                {
                    View.IsEnabled = value;
                    OnEnabledChanged(EventArgs.Empty);
                }
            }
        }

        public string Name { get; set; }
        public object Tag { get; set; }

        protected virtual System.Drawing.Size DefaultSize => System.Drawing.Size.Empty;
        protected virtual ImeMode DefaultImeMode => ImeMode.Inherit;
        protected virtual ImeMode ImeModeBase { get; set; }
        protected virtual bool CanEnableIme => false;
        protected virtual bool DoubleBuffered { get; set; }
        public virtual System.Drawing.Size MaximumSize { get; set; }
        public virtual System.Drawing.Size MinimumSize { get; set; }
        public virtual bool AllowDrop { get; set; }
        public virtual bool AutoSize { get; set; }

        #endregion

        #region Bounds

        public int Left
        {
            get => left;
            set
            {
                left = value;
                UpdateBounds();
            }
        }

        public int Top
        {
            get => top;
            set
            {
                top = value;
                UpdateBounds();
            }
        }

        public int Width
        {
            get => width >= 0 ? width : View != null && View.Width > 0 ? (int)View.Width : DefaultSize.Width;
            set
            {
                if (width != value)
                {
                    width = value;
                    UpdateBounds();
                    OnResize(EventArgs.Empty);
                    OnSizeChanged(EventArgs.Empty);
                }
            }
        }

        public int Height
        {
            get => height >= 0 ? height : View != null && View.Height > 0 ? (int)View.Height : DefaultSize.Height;
            set
            {
                if (height != value)
                {
                    height = value;
                    UpdateBounds();
                    OnResize(EventArgs.Empty);
                    OnSizeChanged(EventArgs.Empty);
                }
            }
        }

        public int Right => Left + Width;
        public int Bottom => Top + Height;

        public virtual Rectangle DisplayRectangle => new Rectangle(0, 0, Width, Height);

        /// <summary>
        /// An absolute layout places the view by these bounds; other layouts use only the size
        /// requests. An unset size stays automatic.
        /// </summary>
        private void UpdateBounds()
        {
            var view = View;
            if (view == null)
                return;

            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(left, top,
                width >= 0 ? width : AbsoluteLayout.AutoSize, height >= 0 ? height : AbsoluteLayout.AutoSize));
            if (width >= 0)
                view.WidthRequest = width;
            if (height >= 0)
                view.HeightRequest = height;
        }

        #endregion

        #region Tree

        public Control Parent
        {
            get => parent;
            private set
            {
                if (parent != value)
                {
                    parent = value;
                    OnParentChanged(EventArgs.Empty);
                }
            }
        }

        public ControlCollection Controls => controls ?? (controls = new ControlCollection(this));

        /// <summary>
        /// A label kept beside this control in the same parent: it is added to the parent with the
        /// control, and a new hint replaces the old one there.
        /// </summary>
        public Label Hint
        {
            get => hint;
            set
            {
                hint?.Parent?.Controls.Remove(hint);
                hint = value;
                if (hint != null && Parent != null)
                    Parent.Controls.Add(hint);
            }
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        /// <summary>
        /// Later children of a layout are drawn above earlier ones, so the view moves to the end.
        /// </summary>
        public void BringToFront()
        {
            var children = Parent?.ViewChildren;
            if (children != null && View != null && children.Remove(View))
                children.Add(View);
        }

        public void SendToBack()
        {
            var children = Parent?.ViewChildren;
            if (children != null && View != null && children.Remove(View))
                children.Insert(0, View);
        }

        #endregion

        #region Focus

        public virtual bool Focused => (View?.IsFocused ?? false) || InnerViews.Any(v => v.IsFocused);

        /// <summary>
        /// An input part takes the focus before the view itself.
        /// </summary>
        public bool Focus()
        {
            var target = InnerViews.OfType<InputView>().Cast<View>().FirstOrDefault() ?? View;
            return target?.Focus() ?? false;
        }

        #endregion

        #region Threads

        /// <summary>
        /// True off the main thread.
        /// </summary>
        public bool InvokeRequired => Device.IsInvokeRequired;

        /// <summary>
        /// Queues the call on the main thread. The returned task ends with the result, or with the
        /// call's exception, which is also thrown on the main thread.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method)
        {
            var completion = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    completion.SetResult(InvokeDelegate(method, null));
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                    throw;
                }
            });
            return completion.Task;
        }

        /// <summary>
        /// Runs the call on the main thread and waits for its result; on the main thread it runs at
        /// once.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            if (!InvokeRequired)
                return InvokeDelegate(method, args);
            return Device.InvokeOnMainThreadAsync(() => InvokeDelegate(method, args)).GetAwaiter().GetResult();
        }

        private static object InvokeDelegate(Delegate method, object[] args)
        {
            try
            {
                return method.DynamicInvoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A tap on the view; the tap recognizer is added with the first handler.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                click += value;
                AttachTap();
            }
            remove => click -= value;
        }

        public event EventHandler DoubleClick
        {
            add
            {
                doubleClick += value;
                AttachTap();
            }
            remove => doubleClick -= value;
        }

        /// <summary>
        /// Raised with SwipeEventArgs; the swipe recognizers are added with the first handler.
        /// </summary>
        public event EventHandler Swiped
        {
            add
            {
                swiped += value;
                AttachSwipe();
            }
            remove => swiped -= value;
        }

        public event EventHandler Resize;
        public event EventHandler SizeChanged;
        public event EventHandler TextChanged;

        private void AttachTap()
        {
            if (tapAttached || View == null)
                return;
            tapAttached = true;
            View.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnClick(EventArgs.Empty)) });
            View.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 2, Command = new Command(() => OnDoubleClick(EventArgs.Empty)) });
        }

        private void AttachSwipe()
        {
            if (swipeAttached || View == null)
                return;
            swipeAttached = true;
            foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Down })
            {
                var recognizer = new SwipeGestureRecognizer { Direction = direction };
                recognizer.Swiped += (sender, e) => OnSwiped(new SwipeEventArgs(e.Direction));
                View.GestureRecognizers.Add(recognizer);
            }
        }

        /// <summary>
        /// Focus changes of the view and of its parts become GotFocus and LostFocus calls.
        /// </summary>
        private void AttachFocus()
        {
            if (focusAttached || View == null)
                return;
            focusAttached = true;
            foreach (var view in InnerViews.Concat(new[] { View }).Distinct())
            {
                view.Focused += (sender, e) => OnGotFocus(EventArgs.Empty);
                view.Unfocused += (sender, e) => OnLostFocus(EventArgs.Empty);
            }
        }

        protected virtual void OnClick(EventArgs e)
        {
            click?.Invoke(this, e);
        }

        protected virtual void OnDoubleClick(EventArgs e)
        {
            doubleClick?.Invoke(this, e);
        }

        protected virtual void OnSwiped(SwipeEventArgs e)
        {
            swiped?.Invoke(this, e);
        }

        protected virtual void OnResize(EventArgs e)
        {
            Resize?.Invoke(this, e);
        }

        protected virtual void OnSizeChanged(EventArgs e)
        {
            SizeChanged?.Invoke(this, e);
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Hooks for derived controls; Xamarin.Forms raises no key, mouse or paint events.
        /// </summary>
        protected virtual void OnBindingContextChanged(EventArgs e)
        {
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
        }

        protected virtual void OnGotFocus(EventArgs e)
        {
        }

        protected virtual void OnLostFocus(EventArgs e)
        {
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        protected virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseEnter(EventArgs e)
        {
        }

        protected virtual void OnMouseLeave(EventArgs e)
        {
        }

        protected virtual void OnPaint(PaintEventArgs e)
        {
        }

        protected virtual void OnParentChanged(EventArgs e)
        {
        }

        protected virtual void OnVisibleChanged(EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Takes the control (and its hint) out of its parent. The views stay as they are, so a
        /// form disposed while shown keeps its page.
        /// </summary>
        public void Dispose()
        {
            Parent?.Controls.Remove(this);
        }

        /// <summary>
        /// Child controls of a control. Adding puts the child's view (and its hint) into the
        /// owner's ViewChildren; a child added elsewhere first leaves its old parent.
        /// </summary>
        public class ControlCollection : ArrangedElementCollection
        {
            private readonly Control owner;

            public ControlCollection(Control owner)
            {
                this.owner = owner;
            }

            public virtual void Add(Control value)
            {
                if (value == null || InnerList.Contains(value))
                    return;

                value.Parent?.Controls.Remove(value);
                InnerList.Add(value);
                if (value.View != null)
                    owner.ViewChildren?.Add(value.View);
                value.Parent = owner;
                value.AttachFocus();

                if (value.Hint != null)
                    Add(value.Hint);
            }

            public virtual void Remove(Control value)
            {
                if (value == null || !InnerList.Contains(value))
                    return;

                InnerList.Remove(value);
                if (value.View != null)
                    owner.ViewChildren?.Remove(value.View);
                value.Parent = null;

                if (value.Hint != null)
                    Remove(value.Hint);
            }

            public void Clear()
            {
                foreach (Control control in InnerList.ToArray())
                    Remove(control);
            }
        }
    }
}
