/*
 * Remembers the view a behaviour is attached to and passes its PropertyChanged and
 * PropertyChanging events to two virtual handlers, which do nothing unless a subclass overrides
 * them. Attaching stores View and subscribes; detaching unsubscribes and clears View.
 */
using System.ComponentModel;

using Xamarin.Forms;

namespace Portation.Behaviors {
    /// <summary>
    /// Behaviour that keeps the view it is attached to and passes that view's property changes to
    /// the overridable handlers.
    /// </summary>
    public class BaseBehavior<T> : Behavior<T> where T : BindableObject {
        protected T View { get; private set; }

        protected override void OnAttachedTo(T bindable) {
            base.OnAttachedTo(bindable);
            // View is set before subscribing, so an overriding handler can rely on it.
            this.View = bindable;
            bindable.PropertyChanged += this.OnViewPropertyChanged;
            bindable.PropertyChanging += this.OnViewPropertyChanging;
        }

        protected override void OnDetachingFrom(T bindable) {
            bindable.PropertyChanged -= this.OnViewPropertyChanged;
            bindable.PropertyChanging -= this.OnViewPropertyChanging;
            // Cleared only after both handlers are removed, so no handler runs with a null View.
            this.View = null;
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        protected virtual void OnViewPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e) {
        }
    }
}
