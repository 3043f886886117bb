using System;
using System.IO;
using System.Runtime.Loader;
using WorkflowForms;
using Xunit;

namespace WorkflowFormsTests
{
    /// <summary>
    /// One application for all form tests (Xamarin.Forms keeps it in Application.Current), with
    /// the plug-ins loaded from the test's output folder, where the stand-ins' assembly is.
    /// </summary>
    public static class FormEngine
    {
        public const string COLLECTION = "Xamarin.Forms application";

        private static readonly Lazy<WorkflowFormsApp> app = new Lazy<WorkflowFormsApp>(() =>
        {
            ClientApp.Droid.PlatformServices.Init();
            WorkflowFormsApp application = new WorkflowFormsApp();
            AssemblyLoadContext.Default.Initialize(AppContext.BaseDirectory);
            return application;
        });

        public static WorkflowFormsApp App => app.Value;

        /// <summary>
        /// A fresh copy of the test forms, since forms write files beside themselves.
        /// </summary>
        public static string CopyForms()
        {
            string directory = Path.Combine(Path.GetTempPath(), "FormEngineTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "WorkflowForms", "Forms")))
                File.Copy(file, Path.Combine(directory, Path.GetFileName(file)));
            return directory;
        }
    }

    [CollectionDefinition(FormEngine.COLLECTION)]
    public class FormEngineCollection
    {
    }
}
