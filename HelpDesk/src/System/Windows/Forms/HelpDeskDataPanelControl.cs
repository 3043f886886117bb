/*
 * Shows a pull-to-refresh, vertically scrolling list of task cards built with Xamarin.Forms and
 * hands it out through the View property. A caller passes rows of raw values to FillDataItems,
 * which turns each usable row into a DataItem and replaces the list's items. Each card binds its
 * labels to one of those items. Pulling down raises Refreshed and leaves the spinner on until
 * IsRefreshing is set to false. Tapping a card copies its id into ClickedItemId, which raises
 * ClickedItemIdChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    class HelpDeskDataPanelControl : Control
    {
        /// <summary>
        /// Root view returned by View; it holds only refreshView, which in turn hosts
        /// collectionView.
        /// </summary>
        private StackLayout stackLayout;
        private RefreshView refreshView;
        private CollectionView collectionView;

        /// <summary>
        /// Default text shown when the list has no items; the constructor reads it through
        /// EmptyText, which works because field initializers run before the constructor body.
        /// </summary>
        private String emptyText = "Нет задач на выбранную дату";
        /// <summary>
        /// Id of the last tapped card; null until the first tap.
        /// </summary>
        private String clickedItemId;
        private Color itemBackColor = Color.White;
        private Color itemBorderColor = Color.White;
        private Color itemTimeColor = Color.FromHex("#5E9AE8");
        /// <summary>
        /// False gives the card layout with title, status icon and a description cut to three
        /// lines; true gives a message-like layout with the full description.
        /// </summary>
        private Boolean chatStyle;

        public event EventHandler ClickedItemIdChanged;
        public event EventHandler Refreshed;

        public override View View => stackLayout;

        public HelpDeskDataPanelControl()
        {
            // ItemsSource starts as an empty list so the empty text shows before the first
            // FillDataItems call.
            collectionView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 4 },
                ItemTemplate = CreateItemTemplate(),
                EmptyView = EmptyText,
                ItemsSource = new List<HelpDesk.HelpDeskDataPanel.DataItem>()
            };

            // The command runs when the user pulls the list down.
            refreshView = new RefreshView
            {
                Margin = new Thickness(8, 8, 8, 0),
                Content = collectionView,
                Command = new Command(() => RefreshCommand())
            };

            stackLayout = new StackLayout
            {
                Margin = new Thickness(0, 4, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    refreshView
                }
            };
        }

        private void RefreshCommand()
        {
            // Keeps the spinner showing; nothing in this method turns it off, so it stays until
            // IsRefreshing is set to false.
            refreshView.IsRefreshing = true;
            // The args carry no data, so subscribers have to load the items themselves and pass
            // them to FillDataItems.
            Refreshed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Each row is read by position: 0 id, 1 date, 2 unread flag, 3 finished flag, 4 title, 5
        /// description, 6 author, 7 status. Rows that are empty or whose first cell is null are
        /// skipped. For example, { 42, date, true, false, "A", "B", "C", "D" } becomes an item with
        /// Id "42" and Title "A".
        /// </summary>
        public void FillDataItems(Object[][] items)
        {
            var dataItems = new List<HelpDesk.HelpDeskDataPanel.DataItem>();

            foreach (var row in items)
            {
                if (row.Length > 0 && row[0] != null)
                {
                    dataItems.Add(new HelpDesk.HelpDeskDataPanel.DataItem
                    {
                        Id = Convert.ToString(row[0]),
                        VisibleDate = Convert.ToDateTime(row[1]),
                        IsUnread = Convert.ToBoolean(row[2]),
                        IsFinished = Convert.ToBoolean(row[3]),
                        Title = Convert.ToString(row[4]),
                        Description = Convert.ToString(row[5]),
                        AuthorTitle = Convert.ToString(row[6]),
                        StatusTitle = Convert.ToString(row[7]),
                    });
                }
            }

            // A new list is assigned instead of adding to the old one, because List<T> raises no
            // change notices and the view would not redraw; the previous items are dropped
            // entirely.
            collectionView.ItemsSource = dataItems;
        }

        private DataTemplate CreateItemTemplate()
        {
            // The template reads the colour properties and ChatStyle when each card is built, so
            // every setter for them rebuilds the template; changing a backing field alone would
            // leave existing cards unchanged.
            return new DataTemplate(() =>
            {
                // Hidden label holding the bound Id, so the tap commands below can read which item
                // the card shows.
                var idLabel = new Xamarin.Forms.Label
                {
                    IsVisible = false
                };
                idLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Id");

                var timeLabel = new Xamarin.Forms.Label
                {
                    VerticalTextAlignment = TextAlignment.End,
                    TextColor = ItemTimeColor,
                    FontSize = 13,
                    FontAttributes = FontAttributes.Bold
                };
                // No format string is given, so the date shows as the default DateTime text.
                timeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "VisibleDate");

                // Loaded from an embedded resource in this control's own assembly.
                var checkMarkImg = new Image
                {
                    Source = ImageSource.FromResource("Carfleet.DataPanel.Images.ic_checkbox_marked.png", typeof(HelpDeskDataPanelControl).GetTypeInfo().Assembly)
                };
                // The check mark shows only for finished items.
                checkMarkImg.SetBinding(Image.IsVisibleProperty, "IsFinished");

                var statusStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        checkMarkImg
                    }
                };

                var titleLabel = new Xamarin.Forms.Label
                {
                    FontSize = 13,
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Title");

                var authorTitleLabel = new Xamarin.Forms.Label
                {
                    FontSize = 13
                };
                authorTitleLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "AuthorTitle");
                // Visibility follows the item's HasAuthorTitle property.
                authorTitleLabel.SetBinding(Xamarin.Forms.Label.IsVisibleProperty, "HasAuthorTitle");

                var descriptionLabel = new Xamarin.Forms.Label
                {
                    FontSize = 13,
                    FontAttributes = FontAttributes.Italic,
                };
                descriptionLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Description");

                // Only the card layout clips the description to three lines with an ellipsis; chat
                // style shows all of it.
                if (!ChatStyle)
                {
                    descriptionLabel.MaxLines = 3;
                    descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                }

                // getContentView is a local function declared below; C# allows calling it before
                // its declaration, and it captures the labels created above.
                var border = new Frame
                {
                    Padding = new Thickness(16, 8, 8, 16),
                    CornerRadius = 5,
                    BorderColor = ItemBorderColor,
                    HasShadow = false,
                    BackgroundColor = ItemBackColor,
                    Content = getContentView()
                };

                // On iOS the card gets 4 units of right padding; other platforms get none.
                var layout = new StackLayout
                {
                    Padding = new Thickness(0, 0, Device.RuntimePlatform == "iOS" ? 4 : 0, 0),
                    Children = {
                        border
                    }
                };

                // Each call builds a new layout, so each card has its own labels and tap handler.
                View getContentView()
                {
                    if (ChatStyle)
                    {
                        var chatLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical
                        };

                        chatLayout.Children.Add(descriptionLabel);
                        // One-row grid with the author in the star column on the left and the time
                        // in the auto column on the right; the hidden id label shares the author's
                        // cell.
                        chatLayout.Children.Add(new Grid()
                        {
                            RowDefinitions = { new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) } },
                            ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) } },
                            Children = { { timeLabel, 1, 0 }, { authorTitleLabel, 0, 0 }, { idLabel, 0, 0 } },
                        });

                        // The tap is attached to the whole layout, so touching any part of the
                        // message sets ClickedItemId.
                        var tapGestureRecognizerChat = new TapGestureRecognizer();
                        tapGestureRecognizerChat.Command = new Command(() =>
                        {
                            ClickedItemId = idLabel.Text;
                        });

                        chatLayout.GestureRecognizers.Add(tapGestureRecognizerChat);

                        return chatLayout;
                    }
                    else
                    {
                        // Four auto rows hold time, title, author and description; the second
                        // column is used only by the status icon in row 0.
                        var grid = new Grid
                        {
                            RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                            }
                        };

                        grid.Children.Add(idLabel, 0, 0);
                        // Time shares cell 0,0 with the hidden id label; only the time is visible.
                        grid.Children.Add(timeLabel, 0, 0);
                        grid.Children.Add(statusStackLayout, 1, 0);
                        grid.Children.Add(titleLabel, 0, 1);
                        grid.Children.Add(authorTitleLabel, 0, 2);
                        grid.Children.Add(descriptionLabel, 0, 3);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Command = new Command(() =>
                        {
                            // Goes through the property rather than the field, so
                            // ClickedItemIdChanged is raised.
                            ClickedItemId = idLabel.Text;
                        });

                        grid.GestureRecognizers.Add(tapGestureRecognizer);

                        return grid;
                    }
                }

                return layout;
            });
        }

        public Color RefreshColor
        {
            get => refreshView.RefreshColor;
            set => refreshView.RefreshColor = value;
        }
        
        public String EmptyText
        {
            get => emptyText;
            set
            {
                emptyText = value;
                // The view updates at once, unlike the item colours, which need a new template.
                collectionView.EmptyView = emptyText;
            }
        }

        public String ClickedItemId
        {
            get => clickedItemId;
            set
            {
                // The event is raised on every set, even when the id is unchanged, so tapping the
                // same card twice raises it twice.
                clickedItemId = value;
                ClickedItemIdChanged?.Invoke(this, new EventArgs());
            }
        }
        
        public Color ItemBackColor
        {
            get => itemBackColor;
            set
            {
                itemBackColor = value;
                collectionView.ItemTemplate = CreateItemTemplate();
            }
        }
        
        public Color ItemBorderColor
        {
            get => itemBorderColor;
            set
            {
                itemBorderColor = value;
                collectionView.ItemTemplate = CreateItemTemplate();
            }
        }

        public Color ItemTimeColor
        {
            get => itemTimeColor;
            set
            {
                itemTimeColor = value;
                collectionView.ItemTemplate = CreateItemTemplate();
            }
        }
        
        public Boolean ChatStyle
        {
            get => chatStyle;
            set
            {
                chatStyle = value;
                collectionView.ItemTemplate = CreateItemTemplate();
            }
        }

        public Boolean IsRefreshing
        {
            get => refreshView.IsRefreshing;
            // Setting false here is how the spinner started by a pull is stopped.
            set => refreshView.IsRefreshing = value;
        }
    }
}
