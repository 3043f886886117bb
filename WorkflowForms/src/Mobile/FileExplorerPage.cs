/*
 * Shows a page listing the subfolders and then the files of one folder, starting at a given
 * existing path or at the app data directory. Tapping a folder row or the up button calls Go,
 * which rebuilds the list and updates the title and path label. The path label is the page's only
 * record of the current folder, and the up button reads it to find the parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common;
using Xamarin.Forms;

namespace WorkflowForms.Mobile
{
    /// <summary>
    /// One list row; files and folders differ only by IsDirectory, which also picks the icon.
    /// </summary>
    public class DirectoryItem
    {
        public string Title { get; set; }

        public string Path { get; set; }

        public bool IsDirectory { get; set; }

        public ImageSource ImageSource
        {
            get
            {
                if (IsDirectory)
                {
                    return Resources.FolderIcon;
                }
                else
                {
                    return Resources.SaveIcon;
                }
            }
        }
    }

    public class FileExplorerPage : ContentPage
    {
        private ListView itemsListView;

        private Label pathLabel;

        private Button upButton;

        public FileExplorerPage(string path = null)
        {
            this.SetAppThemeColor(BackgroundColorProperty, Color.White, Color.Black);
            // A null, empty or missing path falls back to the app data directory.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                path = WorkflowFormsApp.AppDataDirectoryPath;
            }
            StackLayout stackLayout =
                new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center
                };
            upButton =
                new Button()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    ImageSource = Mobile.Resources.BackIcon
                };
            upButton.Clicked += UpButtonClicked;
            pathLabel = new Label() { Text = string.Empty, FontFamily = "Tahoma", FontSize = 12 };
            itemsListView = new ListView();
            itemsListView.ItemTapped += ListViewItemTappedHandler;
            // Each row is an ImageCell bound to the item's Title and computed ImageSource.
            itemsListView.ItemTemplate =
                new DataTemplate(() =>
                {
                    ImageCell imageCell = new ImageCell();
                    imageCell.SetBinding(ImageCell.TextProperty, nameof(DirectoryItem.Title));
                    imageCell.SetBinding(ImageCell.ImageSourceProperty, nameof(DirectoryItem.ImageSource));
                    return imageCell;
                });
            stackLayout.Children.Add(upButton);
            stackLayout.Children.Add(pathLabel);
            stackLayout.Children.Add(itemsListView);
            Content = stackLayout;
            Go(path);
        }

        /// <summary>
        /// At a filesystem root GetDirectoryName gives null, so Directory.GetDirectories throws, Go
        /// shows an error alert and the current listing stays.
        /// </summary>
        private void UpButtonClicked(object sender, EventArgs e)
        {
            Go(Path.GetDirectoryName(pathLabel.Text));
        }

        private void ListViewItemTappedHandler(object sender, ItemTappedEventArgs e)
        {
            DirectoryItem item = e.Item as DirectoryItem;
            // Tapping a file row does nothing.
            if (item.IsDirectory)
            {
                Go(item.Path);
            }
        }

        /// <summary>
        /// ItemsSource is set first, so when Explore throws, the title and path label keep the
        /// previous folder, and the up button stays consistent with the list.
        /// </summary>
        private async void Go(string path)
        {
            try
            {
                itemsListView.ItemsSource = Explore(path);
                Title = Path.GetFileName(path);
                pathLabel.Text = path;
            }
            catch (Exception exception)
            {
                await DisplayAlert(StringManager.GetSysString("command_executing_error"), exception.ToString(), StringManager.GetSysString("ok"));
            }
        }

        /// <summary>
        /// Always opens at the default app data directory.
        /// </summary>
        public static async Task Show()
        {
            await WorkflowFormsApp.MainNvigationPage.PushAsync(new FileExplorerPage(null));
        }

        /// <summary>
        /// Folders come first, then files, each in the order the filesystem returns them, with no
        /// sorting; it throws for a missing or unreadable folder.
        /// </summary>
        private List<DirectoryItem> Explore(string path)
        {
            List<DirectoryItem> items = new List<DirectoryItem>();
            string[] directories = Directory.GetDirectories(path);
            foreach (string directory in directories)
            {
                items.Add(new DirectoryItem() { Title = Path.GetFileName(directory), Path = directory, IsDirectory = true });
            }
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                items.Add(new DirectoryItem() { Title = Path.GetFileName(file), Path = file, IsDirectory = false });
            }
            return items;
        }
    }
}
