// Stand-in for the Xamarin.Plugin.Calendar NuGet package (not served here): a month calendar drawn with Xamarin.Forms views.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Controls
{
    /// <summary>
    /// Header, month grid and footer stacked. The header and footer templates get the calendar as
    /// binding context (MonthText, Year, SelectedDateText); tapping a day selects it, and days
    /// with events get a mark.
    /// </summary>
    public class Calendar : ContentView
    {
        public static readonly BindableProperty HeaderSectionTemplateProperty = Create(nameof(HeaderSectionTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty FooterSectionTemplateProperty = Create(nameof(FooterSectionTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty EventsProperty = BindableProperty.Create(nameof(Events), typeof(EventCollection), typeof(Calendar), null,
            propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).OnEventsChanged((EventCollection)oldValue, (EventCollection)newValue));
        public static readonly BindableProperty CultureProperty = Create(nameof(Culture), typeof(CultureInfo), CultureInfo.CurrentCulture);
        public static readonly BindableProperty DaysTitleHeightProperty = Create(nameof(DaysTitleHeight), typeof(double), 30d);
        public static readonly BindableProperty DayViewSizeProperty = Create(nameof(DayViewSize), typeof(double), 40d);
        public static readonly BindableProperty TodayOutlineColorProperty = Create(nameof(TodayOutlineColor), typeof(Color), Color.FromHex("#FF4081"));
        public static readonly BindableProperty TodayFillColorProperty = Create(nameof(TodayFillColor), typeof(Color), Color.Transparent);
        public static readonly BindableProperty EventIndicatorColorProperty = Create(nameof(EventIndicatorColor), typeof(Color), Color.FromHex("#FF4081"));
        public static readonly BindableProperty EventIndicatorSelectedColorProperty = Create(nameof(EventIndicatorSelectedColor), typeof(Color), Color.White);
        public static readonly BindableProperty SelectedDateColorProperty = Create(nameof(SelectedDateColor), typeof(Color), Color.Black);
        public static readonly BindableProperty SelectedDayBackgroundColorProperty = Create(nameof(SelectedDayBackgroundColor), typeof(Color), Color.FromHex("#2196F3"));
        public static readonly BindableProperty SelectedDayTextColorProperty = Create(nameof(SelectedDayTextColor), typeof(Color), Color.White);
        public static readonly BindableProperty SwipeUpCommandProperty = BindableProperty.Create(nameof(SwipeUpCommand), typeof(ICommand), typeof(Calendar), null);
        public static readonly BindableProperty SwipeUpToHideEnabledProperty = BindableProperty.Create(nameof(SwipeUpToHideEnabled), typeof(bool), typeof(Calendar), true);
        public static readonly BindableProperty CalendarSectionShownProperty = Create(nameof(CalendarSectionShown), typeof(bool), true);
        public static readonly BindableProperty SelectedDateProperty = Create(nameof(SelectedDate), typeof(DateTime?), null, BindingMode.TwoWay);
        public static readonly BindableProperty MonthYearProperty = Create(nameof(MonthYear), typeof(DateTime), DateTime.Today, BindingMode.TwoWay);

        private readonly StackLayout layout;
        private readonly Grid monthGrid;

        public Calendar()
        {
            ShowHideCalendarCommand = new Command(() => CalendarSectionShown = !CalendarSectionShown);
            PrevMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(-1));
            NextMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(1));

            monthGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            layout = new StackLayout { Spacing = 0 };
            Content = layout;

            // Only a swipe up is recognised here. The plugin's calendar can also change month on a
            // left or right swipe, which this stub does not do.
            var swipeUp = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
            swipeUp.Swiped += (sender, e) =>
            {
                if (SwipeUpToHideEnabled)
                    CalendarSectionShown = false;
                SwipeUpCommand?.Execute(null);
            };
            GestureRecognizers.Add(swipeUp);

            Rebuild();
        }

        /// <summary>
        /// Every property redraws the calendar when it changes.
        /// </summary>
        private static BindableProperty Create(string name, Type type, object defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue, mode,
                propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).Rebuild());
        }

        #region Properties

        public DataTemplate HeaderSectionTemplate { get => (DataTemplate)GetValue(HeaderSectionTemplateProperty); set => SetValue(HeaderSectionTemplateProperty, value); }
        public DataTemplate FooterSectionTemplate { get => (DataTemplate)GetValue(FooterSectionTemplateProperty); set => SetValue(FooterSectionTemplateProperty, value); }
        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public double DaysTitleHeight { get => (double)GetValue(DaysTitleHeightProperty); set => SetValue(DaysTitleHeightProperty, value); }
        public double DayViewSize { get => (double)GetValue(DayViewSizeProperty); set => SetValue(DayViewSizeProperty, value); }
        public Color TodayOutlineColor { get => (Color)GetValue(TodayOutlineColorProperty); set => SetValue(TodayOutlineColorProperty, value); }
        public Color TodayFillColor { get => (Color)GetValue(TodayFillColorProperty); set => SetValue(TodayFillColorProperty, value); }
        public Color EventIndicatorColor { get => (Color)GetValue(EventIndicatorColorProperty); set => SetValue(EventIndicatorColorProperty, value); }
        public Color EventIndicatorSelectedColor { get => (Color)GetValue(EventIndicatorSelectedColorProperty); set => SetValue(EventIndicatorSelectedColorProperty, value); }
        public Color SelectedDateColor { get => (Color)GetValue(SelectedDateColorProperty); set => SetValue(SelectedDateColorProperty, value); }
        public Color SelectedDayBackgroundColor { get => (Color)GetValue(SelectedDayBackgroundColorProperty); set => SetValue(SelectedDayBackgroundColorProperty, value); }
        public Color SelectedDayTextColor { get => (Color)GetValue(SelectedDayTextColorProperty); set => SetValue(SelectedDayTextColorProperty, value); }
        public ICommand SwipeUpCommand { get => (ICommand)GetValue(SwipeUpCommandProperty); set => SetValue(SwipeUpCommandProperty, value); }
        public bool SwipeUpToHideEnabled { get => (bool)GetValue(SwipeUpToHideEnabledProperty); set => SetValue(SwipeUpToHideEnabledProperty, value); }
        public bool CalendarSectionShown { get => (bool)GetValue(CalendarSectionShownProperty); set => SetValue(CalendarSectionShownProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DateTime MonthYear { get => (DateTime)GetValue(MonthYearProperty); set => SetValue(MonthYearProperty, value); }

        public ICommand ShowHideCalendarCommand { get; }
        public ICommand PrevMonthCommand { get; }
        public ICommand NextMonthCommand { get; }

        /// <summary>
        /// Read by the header and footer templates.
        /// </summary>
        public string MonthText => Culture.TextInfo.ToTitleCase(Culture.DateTimeFormat.GetMonthName(MonthYear.Month));
        public int Year => MonthYear.Year;
        public string SelectedDateText => SelectedDate?.ToString("d MMM yyyy", Culture) ?? string.Empty;

        #endregion

        private void OnEventsChanged(EventCollection oldValue, EventCollection newValue)
        {
            if (oldValue != null)
                oldValue.CollectionChanged -= EventsCollectionChanged;
            if (newValue != null)
                newValue.CollectionChanged += EventsCollectionChanged;
            Rebuild();
        }

        private void EventsCollectionChanged(object sender, EventArgs e) => Rebuild();

        /// <summary>
        /// Redraws header, grid and footer and tells the templates' bindings that the texts
        /// changed.
        /// </summary>
        private void Rebuild()
        {
            if (layout == null)
                return;

            OnPropertyChanged(nameof(MonthText));
            OnPropertyChanged(nameof(Year));
            OnPropertyChanged(nameof(SelectedDateText));

            FillMonthGrid();
            monthGrid.IsVisible = CalendarSectionShown;

            // The layout holds only header, month grid and footer. Unlike the plugin's calendar,
            // which also lists the selected day's events, this stub shows events only as the mark
            // on each day.
            layout.Children.Clear();
            AddSection(HeaderSectionTemplate);
            layout.Children.Add(monthGrid);
            AddSection(FooterSectionTemplate);
        }

        private void AddSection(DataTemplate template)
        {
            if (template?.CreateContent() is View view)
            {
                view.BindingContext = this;
                layout.Children.Add(view);
            }
        }

        /// <summary>
        /// A row of day names from the culture's first day of week, then one row per week of the
        /// month.
        /// </summary>
        private void FillMonthGrid()
        {
            monthGrid.Children.Clear();
            monthGrid.RowDefinitions.Clear();
            monthGrid.ColumnDefinitions.Clear();
            for (int column = 0; column < 7; column++)
                monthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var format = Culture.DateTimeFormat;
            int firstDay = (int)format.FirstDayOfWeek;
            monthGrid.RowDefinitions.Add(new RowDefinition { Height = DaysTitleHeight });
            for (int column = 0; column < 7; column++)
                monthGrid.Children.Add(new Label
                {
                    Text = format.AbbreviatedDayNames[(firstDay + column) % 7],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }, column, 0);

            var first = new DateTime(MonthYear.Year, MonthYear.Month, 1);
            int offset = ((int)first.DayOfWeek - firstDay + 7) % 7;
            int days = DateTime.DaysInMonth(first.Year, first.Month);
            int rows = (offset + days + 6) / 7;
            for (int row = 1; row <= rows; row++)
                monthGrid.RowDefinitions.Add(new RowDefinition { Height = DayViewSize });

            for (int day = 0; day < days; day++)
            {
                var date = first.AddDays(day);
                int cell = offset + day;
                monthGrid.Children.Add(CreateDayView(date), cell % 7, cell / 7 + 1);
            }
        }

        private View CreateDayView(DateTime date)
        {
            bool selected = SelectedDate?.Date == date;
            bool today = date == DateTime.Today;
            bool hasEvents = Events?.ContainsKey(date) ?? false;

            var number = new Label
            {
                Text = date.Day.ToString(Culture),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = selected ? SelectedDayTextColor : today ? TodayOutlineColor : Color.Default
            };
            var mark = new BoxView
            {
                HeightRequest = 4,
                WidthRequest = 4,
                CornerRadius = 2,
                HorizontalOptions = LayoutOptions.Center,
                Color = selected ? EventIndicatorSelectedColor : EventIndicatorColor,
                IsVisible = hasEvents
            };
            var frame = new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = (float)(DayViewSize / 2),
                BackgroundColor = selected ? SelectedDayBackgroundColor : today ? TodayFillColor : Color.Transparent,
                BorderColor = today ? TodayOutlineColor : Color.Transparent,
                Content = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { number, mark } }
            };
            frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedDate = date) });
            return frame;
        }
    }
}
