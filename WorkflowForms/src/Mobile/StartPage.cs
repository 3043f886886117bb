/*
 * Shows the mobile start screen, where the user enters a server address, and hands over to the
 * main workflow form once a connection is made. The constructor builds the controls on the main
 * thread and subscribes to theme changes, and the first OnAppearing runs PostInit, which either
 * connects at once with a saved URL or pre-fills a default one. Init checks the address, connects
 * through the app, may offer a picker of mobile apps, and then LoadAndShowForm downloads the
 * source files, finds a start form and replaces this page with it. IsBusy guards against
 * overlapping runs, and isPickMobileApp switches the Continue button from connecting to confirming
 * an app choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common;
using FormObjects.WorkflowEngineClientFiles;
using Portation.Customs;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;
using Rectangle = Xamarin.Forms.Rectangle;

namespace WorkflowForms.Mobile
{
	public class StartPage : ContentPage
	{
		#region Полiа та властивостi

		private AbsoluteLayout absoluteLayout;
		private StackLayout stackLayout;
		private Image logoImage;
		private Label welcomeLabel;
		private Label infoLabel;
		private Entry ipAddressEntry;
		private Picker appListPicker;
		private Button continueButton;
		private ActivityIndicator activityIndicator;

		/// <summary>
		/// Backing field for IsBusy; Init and the button handler read it as a re-entry guard.
		/// </summary>
		private bool isBusy;
		private bool isPickMobileApp = false;
		private bool firstAppearing = true;
		/// <summary>
		/// Maps app keys, which are saved as MobileAppName, to the display values listed in the
		/// picker.
		/// </summary>
		private Dictionary<string, string> mobileAppsDictionary;
		/// <summary>
		/// Binding path used by welcomeLabel and continueButton, which bind their IsVisible to the
		/// entry's IsVisible, so showing the entry again also shows them.
		/// </summary>
		private const string IS_VISIBLE_PROPERTY = nameof(ContentPage.IsVisible);
		private const string FONT_FAMILY = "Tahoma";
		/// <summary>
		/// Holds the server start form path once fetched; null means not fetched yet.
		/// </summary>
		private string serverStartFormPath;
		/// <summary>
		/// Set by EngineConnect on a license failure so Init can pass its LicenseCheck on.
		/// </summary>
		private LicenseException licenseException;

		private bool IsBusy {
			get => isBusy;
			set
			{
				isBusy = value;
				// The flag is stored at once, while the indicator is updated on the main thread;
				// when shown it is raised above the stack layout so it draws on top.
				Device.BeginInvokeOnMainThread(() =>
				{
					if (value)
						absoluteLayout.RaiseChild(activityIndicator);
					activityIndicator.IsVisible = value;
					activityIndicator.IsRunning = value;
				});
			}
		}

		#region Static

		private static Color textColorLightGray = Color.FromRgb(131, 131, 131);
		private static Color colorPrimary = Color.FromRgb(50, 130, 230);
		private static Font systemFont = Font.OfSize(FONT_FAMILY, 18);

		private static ImageSource darkRuLogo = ImageSource.FromFile(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "Images/LogoRuDark.png"));
		private static ImageSource lightRuLogo = ImageSource.FromFile(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "Images/LogoRuLight.png"));
		private static ImageSource darkEnLogo = ImageSource.FromFile(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "Images/LogoEnDark.png"));
		private static ImageSource lightEnLogo = ImageSource.FromFile(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "Images/LogoEnLight.png"));

		#endregion

		#endregion

		#region Ctor

		public StartPage()
		{
			// The start page runs full screen without a navigation bar.
			NavigationPage.SetHasNavigationBar(this, false);

			(Application.Current as WorkflowFormsApp).AppThemeChanged += StartPageAppThemeChanged;

			// UI construction is posted to the main thread, so the controls may not exist yet when
			// the constructor returns.
			Device.BeginInvokeOnMainThread(() =>
			{
				this.SetAppThemeColor(BackgroundColorProperty, Color.White, Color.Black);
				InitComponents();
			});
		}

		#endregion

		#region Private

		private void InitComponents()
		{
			absoluteLayout = new AbsoluteLayout();

			activityIndicator = new ActivityIndicator
			{
				IsVisible = false,
				IsRunning = false,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			// Position is proportional, so 0.5, 0.5 centres the indicator, while the 50 by 50 size
			// stays absolute.
			absoluteLayout.Children.Add(this.activityIndicator, new Rectangle(0.5, 0.5, 50, 50), AbsoluteLayoutFlags.PositionProportional);

			logoImage = new Image
			{
				HeightRequest = 200,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			infoLabel = new Label
			{
				Text = StringManager.GetSysString("before_start_using"),
				TextColor = textColorLightGray,
				Margin = new Thickness(0, 8, 0, 0)
			};
			infoLabel.SetValue(Label.FontProperty, systemFont.WithSize(13));

			ipAddressEntry = new Entry
			{
				Margin = new Thickness(0, 16, 0, 0)
			};
			ipAddressEntry.SetValue(Label.FontProperty, systemFont);

			appListPicker = new Picker
			{
				Margin = new Thickness(0, 16, 0, 0),
				IsVisible = false
			};

			welcomeLabel = new Label {
				Text = StringManager.GetSysString("welcome"),
				TextColor = textColorLightGray,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(0, 24, 0, 0),
				BindingContext = ipAddressEntry
			};
			welcomeLabel.SetValue(Label.FontProperty, systemFont);
			welcomeLabel.SetBinding(IsVisibleProperty, IS_VISIBLE_PROPERTY);

			continueButton = new Button
			{
				Margin = new Thickness(0, 30, 0, 0),
				Text = StringManager.GetSysString("to_continue"),
				BackgroundColor = colorPrimary,
				TextColor = Color.White,
				CornerRadius = 5,
				HeightRequest = 36,
				BindingContext =  ipAddressEntry
			};
			continueButton.SetValue(Button.FontProperty, systemFont.WithSize(14));
			continueButton.SetBinding(IsVisibleProperty, IS_VISIBLE_PROPERTY);
			continueButton.Clicked += OnContinueButtonClicked;

			stackLayout = new StackLayout {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Margin = 30,
				Spacing = 0
			};
			stackLayout.Children.Add(logoImage);
			stackLayout.Children.Add(welcomeLabel);
			stackLayout.Children.Add(infoLabel);
			stackLayout.Children.Add(ipAddressEntry);
			stackLayout.Children.Add(appListPicker);
			stackLayout.Children.Add(continueButton);

			SetControlSettingsByAppTheme();

			// The stack layout fills a rectangle the size of the screen, in absolute units.
			absoluteLayout.Children.Add(this.stackLayout, new Rectangle(0, 0, WorkflowFormsApp.ScreenSize.Width, WorkflowFormsApp.ScreenSize.Height));
			this.Content = absoluteLayout;
		}

		private void SetControlSettingsByAppTheme()
		{
			bool isDarkTheme = (Application.Current as WorkflowFormsApp).AppTheme == OSAppTheme.Dark;
			bool isRuCulture = StringManager.SystemLocaleIsRu;

			Device.BeginInvokeOnMainThread(() =>
			{
				// Picks one of four logos by locale and theme, for example Russian locale with
				// dark theme gives darkRuLogo.
				logoImage.Source = isRuCulture ?
					isDarkTheme ? darkRuLogo : lightRuLogo :
					isDarkTheme ? darkEnLogo : lightEnLogo;

				this.ipAddressEntry.TextColor = isDarkTheme ? Color.White : Color.Black;
			});
		}

		private void StartPageAppThemeChanged(object sender, AppThemeChangedEventArgs e)
		{
			// Re-applies the logo and entry text colour whenever the app theme changes.
			SetControlSettingsByAppTheme();
		}

		private async Task PostInit()
		{
			// The start page is locked to portrait.
			AppTools.SetOrienatiton(DeviceOrientation.Portrait);

			// With a saved server URL the page connects automatically; otherwise it only pre-fills
			// the default URL and waits for Continue.
			if (!string.IsNullOrWhiteSpace(WorkflowFormsApp.AppParameters.ServerUrl))
			{
				await Device.InvokeOnMainThreadAsync(() => { this.ipAddressEntry.Text = WorkflowFormsApp.AppParameters.ServerUrl; });
				await Init();
			}
			else
				await Device.InvokeOnMainThreadAsync(() => { this.ipAddressEntry.Text = WorkflowFormsApp.AppParameters.DefaultServerUrl; });
		}

		private async void OnContinueButtonClicked(object sender, EventArgs e)
		{
			// Second stage after the picker is shown: the selected app is saved and the form
			// loaded; in any other case, including nothing selected, the button runs Init again.
			if (isPickMobileApp && appListPicker.SelectedItem != null)
			{
				if (IsBusy)
					return;
				IsBusy = true;
				PickMobileApp(appListPicker.SelectedIndex);
				await LoadAndShowForm();
				IsBusy = false;
			}
			else
				await Init();
		}

		/// <summary>
		/// The index refers to the order of Keys, which matches the order of Values shown in the
		/// picker, so both lists are taken from the same dictionary. An index that is out of range
		/// throws.
		/// </summary>
		private void PickMobileApp(int index = 0)
		{
			// With an empty dictionary nothing is saved.
			if (this.mobileAppsDictionary.Count > 0)
			{
				(Application.Current as WorkflowFormsApp).SetAppParameter("MobileAppName", this.mobileAppsDictionary.Keys.ToList()[index]);
				(Application.Current as WorkflowFormsApp).SaveAppParameters();
			}
		}

		private async Task Init()
		{
			if (IsBusy)
				return;

			IsBusy = true;

			// The text must match the IP or host name pattern before any connection is tried.
			if (!string.IsNullOrWhiteSpace(this.ipAddressEntry.Text) && (CheckIpAddressPattern() || CheckHostNamePattern()))
			{
				await InfoLabelTextSet(StringManager.GetSysString("connecting"));

				EngineConnectResult engineConnectResult = await EngineConnect();
				if (engineConnectResult == EngineConnectResult.Connected)
				{
					bool isAppSelectionNeeded = false;

					// A license expiry date from the client triggers a warning before the form
					// loads.
					if (EngineConnection.Client?.LicenseExpiringDateTime.HasValue == true)
						await WorkflowFormsApp.OnLicenseWarningByTime(null, (DateTime)EngineConnection.Client?.LicenseExpiringDateTime);

					// App selection is only considered when no MobileAppName is saved and the
					// server reports no start form path.
					if (string.IsNullOrEmpty((Application.Current as WorkflowFormsApp).GetAppParameter("MobileAppName").ToString()) && string.IsNullOrEmpty(await GetServerStartFormPath()))
					{
						this.mobileAppsDictionary = await GetMobileApps();
						// With more than one app the user must choose, so loading stops here; with
						// one app it is picked at index 0.
						if (this.mobileAppsDictionary.Count > 1)
						{
							isAppSelectionNeeded = true;
							await PrepareMobileAppSelection();
						}
						else
						{
							PickMobileApp();
						}
					}

					// When the picker is shown, loading continues later from
					// OnContinueButtonClicked.
					if (!isAppSelectionNeeded)
						await LoadAndShowForm();
				}
				else if (engineConnectResult == EngineConnectResult.LicenseError)
				{
					await WorkflowFormsApp.OnLicenseError(this.licenseException.LicenseCheck);
					await ResetAfterError(StringManager.GetSysString("license_error"));
				}
				else
				{
					await ResetAfterError(StringManager.GetSysString("server_connection_error") + " " + StringManager.GetSysString("try_again"), StringManager.GetSysString("server_connection_error"), StringManager.GetSysString("error"));
				}
			}
			else
			{
				await ShowMessageBox(StringManager.GetSysString("invalid_ip_adress"), "");
			}
			// Also reached after PrepareMobileAppSelection, which has already cleared the flag
			// itself.
			IsBusy = false;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Only the first appearance runs PostInit, so returning to the page does not connect
			// again.
			if (firstAppearing)
			{
				firstAppearing = false;
				await PostInit();
			}
		}

		private async Task PrepareMobileAppSelection()
		{
			await Device.InvokeOnMainThreadAsync(() =>
			{
				this.infoLabel.Text = StringManager.GetSysString("pick_mobile_app");

				this.appListPicker.ItemsSource = this.mobileAppsDictionary.Values.ToList();
				this.appListPicker.Title = StringManager.GetSysString("pick_mobile_app");

				// The address is locked while an app is chosen, and the next Continue press takes
				// the pick path because isPickMobileApp is set.
				this.ipAddressEntry.IsReadOnly = true;
				this.appListPicker.IsVisible = true;
				this.continueButton.IsVisible = true;
			});

			IsBusy = false;
			isPickMobileApp = true;
		}

		private async Task LoadAndShowForm()
		{
			// Download and file lookup run off the UI thread; every UI update inside goes through
			// InfoLabelTextSet or the main thread.
			await Task.Run(async () =>
			{
				await InfoLabelTextSet(StringManager.GetSysString("loading"));
				if (await SourceFileDownload())
				{
					await InfoLabelTextSet(StringManager.GetSysString("opening"));
					string startFormPath = await GetStartFormPath();
					if (string.IsNullOrWhiteSpace(startFormPath))
						await ResetAfterError(StringManager.GetSysString("form_not_exists") + " " + StringManager.GetSysString("try_again"), StringManager.GetSysString("server_connection_error"), StringManager.GetSysString("error_simple"));
					else
						await ShowForm(startFormPath);
				}
			});
		}

		private async Task ShowForm(string path)
		{
			await Device.InvokeOnMainThreadAsync(async () =>
			{
				await (Application.Current as WorkflowFormsApp).LoadMainForm(path);

				// After the main form loads, this page is taken off the navigation stack and its
				// theme handler removed, so it no longer reacts to theme changes.
				Navigation.RemovePage(this);
				(Application.Current as WorkflowFormsApp).AppThemeChanged -= StartPageAppThemeChanged;
			});
		}

		private async Task ResetAfterError(string infoLabelText)
		{
			await InfoLabelTextSet(infoLabelText);
			// Showing the entry also shows the welcome label and Continue button through their
			// bindings.
			await Device.InvokeOnMainThreadAsync(() => { return ipAddressEntry.IsVisible = true; });
		}

		private async Task ResetAfterError(string infoLabelText, string message, string caption)
		{
			await ResetAfterError(infoLabelText);
			await ShowMessageBox(message, caption);
		}

		private async Task InfoLabelTextSet(string text)
		{
			await Device.InvokeOnMainThreadAsync(() => { return infoLabel.Text = text; });
		}

		private bool CheckIpAddressPattern()
		{
			var check = new Regex(@"^(((ht|f)tp(s?))\://)?(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])(:[0-9]*)?/?$");
			return check.Match(this.ipAddressEntry.Text).Success;
		}

		private bool CheckHostNamePattern()
		{
			// Needs at least one dot and a final part of 2 to 6 letters, so server.example.com
			// matches but a bare single-label name does not.
			var check = new Regex(@"^(((ht|f)tp(s?))\://)?([0-9a-zA-Z\-]+\.)+[a-zA-Z]{2,6}(\:[0-9]*)?/?$");
			return check.Match(this.ipAddressEntry.Text).Success;
		}

		private string GetValidEnginePath(string path)
		{
			string result = string.Empty;
			try
			{
				if (!path.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter) && !path.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter))
					path = Uri.UriSchemeHttp + Uri.SchemeDelimiter + path;

				UriBuilder builder = new UriBuilder(path);
				result = builder.ToString();
			}
			catch
			{
			}
			// Any parsing failure yields an empty string instead of an exception.
			return result;
		}

		private async Task<EngineConnectResult> EngineConnect()
		{
			EngineConnectResult engineConnectResult = EngineConnectResult.Connected;
			(Application.Current as WorkflowFormsApp).SetAppParameter("ServerUrl", GetValidEnginePath(ipAddressEntry.Text));
			try
			{
				await (Application.Current as WorkflowFormsApp).EngineConnectionInitialize();
				(Application.Current as WorkflowFormsApp).SaveAppParameters();
			}
			catch (LicenseException ex)
			{
				// License failures are kept apart from other errors so Init can show the license
				// dialog.
				engineConnectResult = EngineConnectResult.LicenseError;
				this.licenseException = ex;
			}
			catch
			{
				engineConnectResult = EngineConnectResult.Error;
			}

			return engineConnectResult;
		}

		private async Task<Dictionary<string, string>> GetMobileApps()
		{
			return await (Application.Current as WorkflowFormsApp).GetMobileApps();
		}

		private async Task<string> GetMobileAppStartForm()
		{
			return await (Application.Current as WorkflowFormsApp).GetMobileAppStartForm();
		}

		private async Task<bool> SourceFileDownload()
		{
			try
			{
				await (Application.Current as WorkflowFormsApp).SourceFileDownload(true, true);
			}
			catch (Exception e)
			{
				// A failed download is shown and gives false, so the caller opens no form.
				await ResetAfterError(StringManager.GetSysString("server_connection_error") + " " + StringManager.GetSysString("try_again"), e.Message, StringManager.GetSysString("error"));
				return false;
			}
			return true;
		}

		private string GetAnyStartPath()
		{
			string startFormPath = string.Empty;
			string[] filesArray = Directory.GetFiles(WorkflowFormsApp.WorkflowFormDirectoryPath, "*.xml", SearchOption.AllDirectories);
			if (filesArray.Count() > 0)
			{
				// Takes the first XML file whose name ends in Start.xml anywhere under the form
				// directory.
				startFormPath = filesArray.Where(w => w.EndsWith("Start.xml")).FirstOrDefault();
			}

			// FirstOrDefault gives null when nothing matches, which is turned into an empty
			// string.
			if (startFormPath == null)
				startFormPath = string.Empty;
			
			return startFormPath;
		}

		private async Task<string> GetServerStartFormPath()
		{
			// Only null triggers a fetch, so an empty string from the server is reused without
			// asking again.
			if (this.serverStartFormPath == null)
				this.serverStartFormPath = await GetMobileAppStartForm();

			return this.serverStartFormPath;
		}

		private async Task<string> GetStartFormPath()
		{
			// Lookup order is the locally configured start form file, then the server's start
			// form, then any Start.xml found on disk.
			if (CheckPathNotEmptyAndExists(Common.TrimPathInvalidChars(WorkflowFormsApp.AppParameters.StartFormFileName), out string startFormPath))
				return startFormPath;

			string serverStartFormPath = await GetServerStartFormPath();
			if (CheckPathNotEmptyAndExists(serverStartFormPath, out startFormPath))
				return startFormPath;

			return GetAnyStartPath();
		}

		private bool CheckPathNotEmptyAndExists(string path, out string startFormPath)
		{
			if (!string.IsNullOrWhiteSpace(path))
			{
				// Relative paths are checked against the form directory, but the path is returned
				// as given.
				string filePath = Path.IsPathRooted(path) ? path : Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, path);
				if (File.Exists(filePath))
				{
					startFormPath = path;
					return true;
				}
			}
			startFormPath = null;
			return false;
		}

		private async Task ShowMessageBox(string message, string caption)
		{
			// Shows a single OK box on the main thread and waits until it is closed.
			await Device.InvokeOnMainThreadAsync(async () => await MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK));
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Outcome of EngineConnect, which Init uses to choose between loading, the license dialog
		/// and the generic connection error.
		/// </summary>
		private enum EngineConnectResult
		{
			Connected,
			Error,
			LicenseError
		}

		#endregion
	}
}
