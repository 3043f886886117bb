using System.Windows.Input;
using Xamarin.Forms;

namespace Portation.Gestures {
    /// <summary>
    /// Attached tap command. The command gets the tap point; Xamarin.Forms' tap recognizer does not
    /// report where the tap was, so the point is the centre of the view.
    /// </summary>
    public static class Gesture {
        public static readonly BindableProperty TappedProperty =
            BindableProperty.CreateAttached("Tapped", typeof(ICommand), typeof(Gesture), null, propertyChanged: OnTappedChanged);

        private static readonly BindableProperty RecognizerProperty =
            BindableProperty.CreateAttached("TappedRecognizer", typeof(TapGestureRecognizer), typeof(Gesture), null);

        public static ICommand GetTapped(BindableObject view) {
            return (ICommand)view.GetValue(TappedProperty);
        }

        public static void SetTapped(BindableObject view, ICommand command) {
            view.SetValue(TappedProperty, command);
        }

        /// <summary>
        /// One recognizer per view is added with the first command and removed with null.
        /// </summary>
        private static void OnTappedChanged(BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is View view)) {
                return;
            }
            var recognizer = (TapGestureRecognizer)view.GetValue(RecognizerProperty);
            if (newValue == null && recognizer != null) {
                view.GestureRecognizers.Remove(recognizer);
                view.ClearValue(RecognizerProperty);
            }
            else if (newValue != null && recognizer == null) {
                recognizer = new TapGestureRecognizer {
                    Command = new Command(() => {
                        var point = new Point(view.Width / 2, view.Height / 2);
                        var command = GetTapped(view);
                        if (command?.CanExecute(point) ?? false) {
                            command.Execute(point);
                        }
                    })
                };
                view.GestureRecognizers.Add(recognizer);
                view.SetValue(RecognizerProperty, recognizer);
            }
        }
    }
}
