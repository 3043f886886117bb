/*
 * Wraps a calendar control from Xamarin.Plugin.Calendar that the caller supplies. It gives the
 * control a custom header, with previous and next month arrows around a month-year caption, and a
 * footer that shows the selected date and toggles the month grid. The constructor sets culture,
 * sizes and a shared accent colour, and listens to the control's PropertyChanged so that changes
 * to SelectedDate and MonthYear come back out as this class's own events. Showing and hiding the
 * month section through ShowHideCalendarCommand also raises CalendarShow. EventCreate refills the
 * event collection that marks days.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

using Xamarin.Forms;


using CalendarControl = Xamarin.Plugin.Calendar.Controls.Calendar;
using EventCollection = Xamarin.Plugin.Calendar.Models.EventCollection;
using Xamarin.Plugin.Calendar.Models;

namespace System.Windows.Forms
{
    public class Calendar : Control
    {
        public override View View => calendar;

        /// <summary>
        /// Raised after each toggle made through ShowHideCalendarCommand, whether from the footer
        /// tap or the swipe command. The CalendarSectionShown setter does not raise it.
        /// </summary>
        public event EventHandler CalendarShow;
        /// <summary>
        /// SelectedDateChanged and MonthYearChanged are raised with the plugin control as sender,
        /// not this wrapper, and they pass on its PropertyChangedEventArgs.
        /// </summary>
        public event EventHandler SelectedDateChanged;
        public event EventHandler MonthYearChanged;

        private CalendarControl calendar;
        /// <summary>
        /// The same collection is used for the life of the wrapper. It is assigned to
        /// calendar.Events once, and EventCreate clears and refills it in place rather than
        /// replacing it.
        /// </summary>
        private EventCollection eventCollection = new EventCollection();

        public Calendar(CalendarControl calendar)
        {
            this.calendar = calendar;
            // The templates are factories, so each build creates fresh views. Their tap commands
            // call back into the calendar captured here.
            calendar.HeaderSectionTemplate = HeaderDataTemplate();
            calendar.FooterSectionTemplate = FooterDataTemplate();

            calendar.Events = eventCollection;
            calendar.Culture = CultureInfo.CurrentCulture;
            calendar.DaysTitleHeight = 24;
            calendar.DayViewSize = 33;

            // One accent colour marks today's outline, the event dots and the selected day, with
            // white text and dots on the selected background.
            calendar.TodayOutlineColor = Color.FromHex("#5E9AE8");
            calendar.EventIndicatorColor = Color.FromHex("#5E9AE8");
            calendar.SelectedDateColor = Color.FromHex("#5E9AE8");
            calendar.SelectedDayBackgroundColor = Color.FromHex("#5E9AE8");
            calendar.EventIndicatorSelectedColor = Color.White;
            calendar.SelectedDayTextColor = Color.White;

            // Of all the control's property changes, only those to SelectedDate and MonthYear are
            // forwarded as events.
            calendar.PropertyChanged += CalendarPropertyChanged;

            // Swipe-up is routed through the wrapper so that it raises CalendarShow just as a
            // footer tap does, while the plugin's own swipe-to-hide flag is switched off.
            calendar.SwipeUpCommand = new Command(() => { ShowHideCalendarCommand(); });
            calendar.SwipeUpToHideEnabled = false;
        }

        private void CalendarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(calendar.SelectedDate))
            {
                SelectedDateChanged?.Invoke(sender, e);
            }
            else if (e.PropertyName == nameof(calendar.MonthYear))
            {
                MonthYearChanged?.Invoke(sender, e);
            }
        }


        #region Properties

        public double DaysTitleHeight { get => calendar.DaysTitleHeight; set => calendar.DaysTitleHeight = value; }
        public double DayViewSize { get => calendar.DayViewSize; set => calendar.DayViewSize = value; }
        public Color TodayOutlineColor { get => calendar.TodayOutlineColor; set => calendar.TodayOutlineColor = value; }
        public Color TodayFillColor { get => calendar.TodayFillColor; set => calendar.TodayFillColor = value; }
        public Color EventIndicatorColor { get => calendar.EventIndicatorColor; set => calendar.EventIndicatorColor = value; }
        public Color SelectedDateColor { get => calendar.SelectedDateColor; set => calendar.SelectedDateColor = value; }
        public Color EventIndicatorSelectedColor { get => calendar.EventIndicatorSelectedColor; set => calendar.EventIndicatorSelectedColor = value; }
        public Color SelectedDayTextColor { get => calendar.SelectedDayTextColor; set => calendar.SelectedDayTextColor = value; }
        public Color SelectedDayBackgroundColor { get => calendar.SelectedDayBackgroundColor; set => calendar.SelectedDayBackgroundColor = value; }
        /// <summary>
        /// The plugin only offers a toggle command. The setter therefore runs it only when the
        /// requested state differs from the current one, and setting the same value does nothing.
        /// Unlike ShowHideCalendarCommand, this setter does not raise CalendarShow.
        /// </summary>
        public bool CalendarSectionShown 
        { 
            get => calendar.CalendarSectionShown; 
            set
            {
                if (calendar.CalendarSectionShown != value)
                    calendar.ShowHideCalendarCommand.Execute("");
            }
        }

        /// <summary>
        /// SelectedDate and MonthYear read straight through to the plugin control; no copy is kept
        /// here.
        /// </summary>
        public DateTime? SelectedDate => calendar.SelectedDate;

        public DateTime MonthYear => calendar.MonthYear;

        #endregion

        /// <summary>
        /// Toggles the month section and then raises CalendarShow with this wrapper as sender,
        /// whichever way the toggle went.
        /// </summary>
        public void ShowHideCalendarCommand()
        {
            calendar.ShowHideCalendarCommand.Execute("");
            CalendarShow?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The header is a three-column grid in 1:3:1 proportion. The left arrow is pushed to the
        /// end of its column and the right arrow to the start of its column, so both sit against
        /// the centred month caption.
        /// </summary>
        private DataTemplate HeaderDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Tapping this arrow runs the plugin's previous-month command. The chevron is
                // loaded as an embedded resource of this assembly.
                var previous = new Image
                {
                    Source = ImageSource.FromResource("Portation.Images.ic_chevron_left_dark.png", typeof(Calendar).GetTypeInfo().Assembly),
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => { calendar.PrevMonthCommand.Execute(""); }) } }
                };

                // The month and year spans bind one way, by path name, to the binding context the
                // template receives, with a literal comma-and-space span between them.
                var monthSpan = new Span();
                monthSpan.SetBinding(Span.TextProperty, "MonthText", BindingMode.OneWay);

                var yearSpan = new Span();
                yearSpan.SetBinding(Span.TextProperty, "Year", BindingMode.OneWay);

                var monthLabel = new Xamarin.Forms.Label
                {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    FormattedText = new FormattedString
                    {
                        Spans = { monthSpan, new Span { Text = ", " }, yearSpan }
                    }
                };

                var next = new Image
                {
                    Source = ImageSource.FromResource("Portation.Images.ic_chevron_right_dark.png", typeof(Calendar).GetTypeInfo().Assembly),
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => { calendar.NextMonthCommand.Execute(""); }) } }
                };

                var calendarMenuHeader = new Xamarin.Forms.Grid { Margin = 0, Padding = 0, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = Xamarin.Forms.LayoutOptions.Start, ColumnSpacing = 0 };
                calendarMenuHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                calendarMenuHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                calendarMenuHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                calendarMenuHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                calendarMenuHeader.Children.Add(previous, 0, 0);
                calendarMenuHeader.Children.Add(monthLabel, 1, 0);
                calendarMenuHeader.Children.Add(next, 2, 0);
                return calendarMenuHeader;
            });
        }

        private DataTemplate FooterDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Shows the selected-date text bound by path from the template's binding context.
                var selectedDateLbl = new Xamarin.Forms.Label
                {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center
                };
                selectedDateLbl.SetBinding(Xamarin.Forms.Label.TextProperty, "SelectedDateText");


                var arrow = new Image()
                {
                    HeightRequest = 25,
                    MinimumHeightRequest = 25,
                    Source = ImageSource.FromResource("Portation.Images.ic_menu_up_dark.png", typeof(Calendar).GetTypeInfo().Assembly),
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center
                };

                // The arrow shows the up icon by default, and this trigger swaps in the down icon
                // while CalendarSectionShown is false. The binding names calendar as its source,
                // so it does not depend on the template's binding context.
                arrow.Triggers.Add(new DataTrigger(typeof(Image))
                {
                    Binding = new Binding { Path = nameof(calendar.CalendarSectionShown), Source = calendar },
                    Value = false,
                    Setters =
                    {
                        new Setter
                        {
                            Property = Image.SourceProperty,
                            Value = ImageSource.FromResource("Portation.Images.ic_menu_down_dark.png", typeof(Calendar).GetTypeInfo().Assembly)
                        }
                    }
                });

                var calendarMenuFooter = new Xamarin.Forms.StackLayout()
                {
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                    Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                    Children =
                    {
                        selectedDateLbl,
                        arrow
                    },
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer()
                        {
                            // A tap anywhere in the footer goes through the wrapper's toggle, so
                            // CalendarShow is raised.
                            Command = new Command(() => { ShowHideCalendarCommand(); })
                        }
                    }
                };

                return calendarMenuFooter;
            });
        }

        /// <summary>
        /// Replaces every day marker: the collection is cleared first, then each date is added with
        /// its list of strings. The keys come from a Dictionary, so no date is added twice. Passing
        /// null fails in the loop only after the collection has already been cleared.
        /// </summary>
        public void EventCreate(Dictionary<DateTime, List<string>> events)
        {
            eventCollection.Clear();
            foreach (var e in events) { eventCollection.Add(e.Key, e.Value); }
        }
    }
}
