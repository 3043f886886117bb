/*
 * Shows one image full screen, either pushed as a normal page or as a popup, inside a
 * pinch-and-pan container with a back button and a "more" button. The "more" button fades a small
 * menu with a Save button in and out. Its opacity, 0 or 1, is the menu's open state. CreateContent
 * builds three actions around that menu and stores them in fields, and the tap, pinch and pan
 * handlers call those actions. Save copies the file at ImagePath into the photo album after a
 * storage-write permission check and reports the result in a tooltip.
 */
using Common;
using Portation;
using Portation.Customs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace WorkflowForms.Mobile
{
    public class ImageViewer
    {
        /// <summary>
        /// A PopupPage when shown as a popup, otherwise a plain ContentPage pushed on the main
        /// navigation page.
        /// </summary>
        public ContentPage Page { get; set; }

        /// <summary>
        /// Save reads this file; the displayed picture comes from the separate ImageSource
        /// argument.
        /// </summary>
        private string ImagePath { get; }

        public ImageViewer(bool isPopup, ImageSource imageSource, string imagePath)
        {
            ImagePath = imagePath;
            if (isPopup)
            {
                Page = new PopupPage();
            }
            else
            {
                Page = new ContentPage();
                // The iOS safe area is applied only to the non-popup page.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(Page, true);
            }
            Page.Content = CreateContent(imageSource);
            Page.SetAppThemeColor(VisualElement.BackgroundProperty, Color.Black, Color.Black);
            NavigationPage.SetHasNavigationBar(Page, false);
        }

        private View CreateContent(ImageSource imageSource)
        {
            ImageButton backButton =
                new ImageButton()
                {
                    Source = ImageSource.FromResource("WorkflowForms.Mobile.ImageViewer.Images.grey_back.png"),
                    BackgroundColor = Color.Transparent,
                    Command =
                        new Command(async () =>
                        {
                            await Close();
                        })
                };
            AbsoluteLayout.SetLayoutBounds(backButton, new Rectangle(5, 15, 30, 30));
            // Full-screen bounds used for the image and its container, and to right-align the menu
            // and "more" button.
            Rectangle screenSize = new Rectangle(0, 0, WorkflowFormsApp.ScreenSize.Width, WorkflowFormsApp.ScreenSize.Height);
            // The menu starts hidden and fully transparent; the handlers treat Opacity 0 as closed
            // and 1 as open.
            AbsoluteLayout moreLayout =
                new AbsoluteLayout()
                {
                    BackgroundColor = Color.White,
                    Opacity = 0,
                    IsVisible = false
                };
            // Example: with a screen width of 400 the menu spans x 250 to 380, leaving a 20-unit
            // right margin.
            AbsoluteLayout.SetLayoutBounds(moreLayout, new Rectangle(screenSize.Width - 150, 50, 130, 40));
            Button saveButton =
                new Button()
                {
                    BackgroundColor = Color.White,
                    Text = StringManager.GetSysString("save"),
                    TextTransform = TextTransform.None,
                    TextColor = Color.Black,
                    Command =
                        new Command(async () =>
                        {
                            // The menu starts fading out before the save begins, so it does not
                            // stay open while the permission prompt or tooltip appears.
                            HideMoreAnimation();
                            await Save();
                        })
                };
            moreLayout.Children.Add(saveButton, new Rectangle(0, 0, 130, 40));
            // Both fades run over 250 ms at a 16 ms frame interval.
            Animation moreShowAnimation =
                new Animation(v =>
                {
                    moreLayout.Opacity = v;
                },
                0,
                1);
            Animation moreHideAnimation =
                new Animation(v =>
                {
                    moreLayout.Opacity = v;
                },
                1,
                0);
            ShowMoreAnimation =
                new Action(() =>
                {
                    // The menu is made visible before fading in, and hiding clears IsVisible only
                    // in the finished callback, so it stays drawn for the whole fade.
                    moreLayout.IsVisible = true;
                    moreShowAnimation.Commit(moreLayout, SHOW_MORE_ANIMATION, 16, 250);
                });
            HideMoreAnimation =
                new Action(() =>
                {   
                    moreHideAnimation.Commit(moreLayout, HIDE_MORE_ANIMATION, 16, 250, null, (a, b) =>
                    {
                        moreLayout.IsVisible = false;
                    });
                });
            // Hides only a fully shown menu, so a tap, pinch or pan while it is closed or mid-fade
            // does nothing.
            CheckHideMoreAnimation =
                new Action(() =>
                {
                    if (moreLayout.Opacity == 1)
                    {
                        moreHideAnimation.Commit(moreLayout, HIDE_MORE_ANIMATION, 16, 250, null, (a, b) =>
                        {
                            moreLayout.IsVisible = false;
                        });
                    }
                });
            ImageButton moreButton =
                new ImageButton()
                {
                    Source = ImageSource.FromResource("WorkflowForms.Mobile.ImageViewer.Images.more.png"),
                    BackgroundColor = Color.Transparent,
                    Command =
                        new Command(() =>
                        {
                            // Toggle: fully transparent opens the menu; any other opacity,
                            // including mid-fade, closes it.
                            if (moreLayout.Opacity == 0)
                            {
                                ShowMoreAnimation();
                            }
                            else
                            {
                                HideMoreAnimation();
                            }
                        })
                };
            // Example: with a width of 400 the button sits at x 365, 5 units from the right edge,
            // mirroring the back button.
            AbsoluteLayout.SetLayoutBounds(moreButton, new Rectangle(screenSize.Width - 35, 15, 30, 30));
            AbsoluteLayout absoluteLayout =
                new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(absoluteLayout, screenSize);
            PinchAndPanContainer pinchAndPanContainer =
                new PinchAndPanContainer()
                {
                    Padding = 0
                };
            AbsoluteLayout.SetLayoutBounds(pinchAndPanContainer, screenSize);
            Portation.Gestures.Gesture.SetTapped(pinchAndPanContainer, new Command<Point>((point) =>
            {
                CheckHideMoreAnimation();
            }));
            pinchAndPanContainer.PinchStarted += HideMoreAnimationHandler;
            pinchAndPanContainer.PanStarted += HideMoreAnimationHandler;
            Image image =
                new Image()
                {
                    Source = imageSource
                };
            AbsoluteLayout.SetLayoutBounds(image, screenSize);
            pinchAndPanContainer.Content = image;
            absoluteLayout.Children.Add(pinchAndPanContainer);
            absoluteLayout.Children.Add(backButton);
            absoluteLayout.Children.Add(moreButton);
            // Children are drawn in the order they are added, so the menu is added last to sit
            // above the image and buttons.
            absoluteLayout.Children.Add(moreLayout);
            return absoluteLayout;
        }

        private void HideMoreAnimationHandler(object sender, EventArgs e)
        {
            CheckHideMoreAnimation();
        }

        public static async Task Show(bool isPopup, ImageSource imageSource, string imagePath)
        {
            ImageViewer imageViewer = new ImageViewer(isPopup, imageSource, imagePath);
            if (!isPopup)
            {
                await WorkflowFormsApp.MainNvigationPage.PushAsync(imageViewer.Page);
            }
            else
            {
                await WorkflowFormsApp.MainNvigationPage.Navigation.PushPopupAsync(imageViewer.Page as PopupPage);
            }
        }

        /// <summary>
        /// When any popup is open, the top popup is closed instead of a page being popped.
        /// </summary>
        private async Task Close()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAsync();
                return;
            }
            await WorkflowFormsApp.MainNvigationPage.PopAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Denied permission leaves filePath empty, and every exception is swallowed, so each
        /// failure ends in the failure tooltip; the whole file is read into memory first.
        /// </summary>
        private async Task Save()
        {
            string filePath = string.Empty;
            try
            {
                PermissionStatus write = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (write != PermissionStatus.Granted)
                {
                    write = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
                if (write == PermissionStatus.Granted)
                {
                    using (FileStream fs = new FileStream(ImagePath, FileMode.Open, FileAccess.Read))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            await fs.CopyToAsync(ms);
                            filePath = await DependencyService.Get<IPhotoLibrary>().SavePhotoToAlbumAsync(ms.ToArray(), Path.GetFileName(ImagePath));
                        }
                    }
                }
            }
            catch (Exception) { }

            // Success is judged only by the photo library returning a non-blank path.
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                Tooltip.Show(StringManager.GetSysString("file_saved_successfully"), false);
            }
            else
            {
                Tooltip.Show(StringManager.GetSysString("failed_to_save_file"), false);
            }
        }

        #region ANIMATION ACTIONS
        /// <summary>
        /// These names identify the fade animations on the menu layout.
        /// </summary>
        private const string SHOW_MORE_ANIMATION = "ShowMoreAnimation";

        private const string HIDE_MORE_ANIMATION = "HideMoreAnimation";

        /// <summary>
        /// Assigned in CreateContent during construction; the handlers rely on them being set.
        /// </summary>
        private Action ShowMoreAnimation;

        private Action HideMoreAnimation;

        #region CLOSE ACTIONS
        private Action CheckHideMoreAnimation;
        #endregion
        #endregion
    }
}
