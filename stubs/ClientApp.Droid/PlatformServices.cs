// Stand-in for the Xamarin.Forms platform services of the Android head (ClientApp.Droid): a main thread with its queue, timers, ticker, font sizes and system resources, so Xamarin.Forms runs off a device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ClientApp.Droid
{
    /// <summary>
    /// The device's main thread is a thread of its own that runs the queued actions one by one,
    /// as Android's looper does; code on it sees IsInvokeRequired false and awaits resume on it.
    /// Init sets everything up once: Device.PlatformServices, Device.Info, the system resources
    /// in DependencyService and the default Ticker.
    /// </summary>
    public sealed class PlatformServices : IPlatformServices
    {
        private static readonly object sync = new object();
        private static PlatformServices instance;

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread mainThread;
        private readonly HashSet<Timer> timers = new HashSet<Timer>();
        private static readonly HttpClient httpClient = new HttpClient();

        private PlatformServices()
        {
            mainThread = new Thread(Loop) { IsBackground = true, Name = "Main thread" };
            mainThread.Start();
        }

        public static PlatformServices Init()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new PlatformServices();
                    Device.PlatformServices = instance;
                    Device.Info = new PhoneInfo();
                    Device.SetIdiom(TargetIdiom.Phone);
                    DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                    Ticker.SetDefault(new MainThreadTicker(instance));
                }
                return instance;
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone this would end the app; here it is reported and the loop goes on.
                    Console.Error.WriteLine(e);
                }
            }
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public void BeginInvokeOnMainThread(Action action)
        {
            queue.Add(action);
        }

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Calls back on the main thread after each interval while the callback returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    lock (timers)
                        timers.Remove(timer);
                    timer.Dispose();
                }
            }));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new MainThreadTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Android's sizes in device-independent units.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => httpClient.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        public void OpenUriAction(Uri uri)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.ToString()) { UseShellExecute = true });
        }

        /// <summary>
        /// As the device finishes the activity, the program ends once the calling code has returned,
        /// what it queued on the main thread has run and the engine requests it started have finished.
        /// </summary>
        public void QuitApplication()
        {
            BeginInvokeOnMainThread(() => BeginInvokeOnMainThread(() =>
            {
                WorkflowForms.EngineConnection.Running.Wait();
                Environment.Exit(0);
            }));
        }

        /// <summary>
        /// There are no native views to measure, so text is measured as fixed-width characters
        /// (0.6 of the font size wide, 1.2 high) wrapped to the width constraint; other views
        /// ask for nothing.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? label.FormattedText?.ToString();
                    fontSize = label.FontSize;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    padding = 16;
                    break;
                case Editor editor:
                    text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                    fontSize = editor.FontSize;
                    padding = 16;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title;
                    fontSize = picker.FontSize;
                    padding = 16;
                    break;
                default:
                    return new SizeRequest(Size.Zero);
            }

            double lineHeight = fontSize * 1.2;
            double textWidth = (text ?? string.Empty).Length * fontSize * 0.6;
            double width = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? textWidth : Math.Min(textWidth, widthConstraint);
            int lines = width > 0 ? Math.Max(1, (int)Math.Ceiling(textWidth / width)) : 1;
            var size = new Size(width + padding, lines * lineHeight + padding);
            return new SizeRequest(size, new Size(Math.Min(size.Width, fontSize * 0.6 + padding), lineHeight + padding));
        }

        /// <summary>
        /// Posts to the main thread, so awaits begun there continue there.
        /// </summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly PlatformServices services;

            public MainThreadContext(PlatformServices services)
            {
                this.services = services;
            }

            public override void Post(SendOrPostCallback d, object state) => services.BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!services.IsInvokeRequired)
                    d(state);
                else
                    Device.InvokeOnMainThreadAsync(() => d(state)).Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// Drives animations: while enabled, signals every 16 ms on the main thread.
        /// </summary>
        private sealed class MainThreadTicker : Ticker
        {
            private const int INTERVAL = 16;
            private readonly PlatformServices services;
            private Timer timer;

            public MainThreadTicker(PlatformServices services)
            {
                this.services = services;
            }

            protected override void EnableTimer()
            {
                timer = timer ?? new Timer(state => services.BeginInvokeOnMainThread(() => SendSignals(INTERVAL)), null, INTERVAL, INTERVAL);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// The styles that Device.Styles names, with Android's sizes.
        /// </summary>
        public sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                void AddStyle(string key, NamedSize size) =>
                    resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
                AddStyle(Device.Styles.TitleStyleKey, NamedSize.Title);
                AddStyle(Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
                AddStyle(Device.Styles.BodyStyleKey, NamedSize.Body);
                AddStyle(Device.Styles.CaptionStyleKey, NamedSize.Caption);
                AddStyle(Device.Styles.ListItemTextStyleKey, NamedSize.Medium);
                AddStyle(Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
                return resources;
            }
        }

        /// <summary>
        /// The application's store is a folder in the local application data.
        /// </summary>
        private sealed class FolderStorage : IIsolatedStorageFile
        {
            private static readonly string root = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ClientApp.Droid");

            private static string FullPath(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(FullPath(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(FullPath(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(FullPath(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(FullPath(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(FullPath(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(FullPath(path), mode, access, share));
        }
    }
}
