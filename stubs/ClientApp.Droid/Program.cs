// Stand-in for the Android head (ClientApp.Droid): a console program that starts WorkflowFormsApp as the head would and lets a person use its pages from the keyboard.
using System;
using System.Collections.Concurrent;
using System.Threading;
using WorkflowForms;
using Xamarin.Forms;

// The head carries the program's first-run resources (WS/): app.settings.json and the start page's art.
[assembly: WorkflowForms.Mobile.AssemblyResources]

namespace ClientApp.Droid
{
    static class Program
    {
        /// <summary>
        /// The application lives on the platform's main thread; this thread reads the keyboard,
        /// and between lines has the screen drawn again whenever the page changed.
        /// </summary>
        static void Main()
        {
            PlatformServices.Init();
            var screen = new ConsoleScreen();
            DeviceServices.Register(screen);
            Device.InvokeOnMainThreadAsync(() => new WorkflowFormsApp().SendStart()).Wait();
            Console.WriteLine(ConsoleScreen.HELP);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!screen.Closed && !lines.IsCompleted)
            {
                Device.InvokeOnMainThreadAsync(screen.Refresh).Wait();
                if (lines.TryTake(out string command, 100))
                    Device.InvokeOnMainThreadAsync(() => screen.Execute(command)).Wait();
            }
            Device.InvokeOnMainThreadAsync(Application.Current.SendSleep).Wait();
        }
    }
}
