using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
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
            // Plug-ins load from the program's bin folder; the program's own loader (part 003) has
            // the runtime's name System.Runtime.Loader.AssemblyLoadContext, so it is reached by reflection.
            Type loader = typeof(System.Windows.Forms.Form).Assembly.GetType("System.Runtime.Loader.AssemblyLoadContext");
            object context = loader.GetProperty("Default").GetValue(null);
            loader.GetMethod("Initialize").Invoke(context, new object[] { AppContext.BaseDirectory });
            return application;
        });

        public static WorkflowFormsApp App => app.Value;

        /// <summary>
        /// The form at path, built and shown as the application shows a main form.
        /// </summary>
        public static async Task<WorkflowForm> Show(string path, Dictionary<string, object> parameters = null)
        {
            WorkflowForm form = new WorkflowForm(null, path, App, parameters ?? new Dictionary<string, object>(), false, 1, false, false, false);
            await form.Show();
            return form;
        }

        public static Dictionary<string, object> Value(object value) => new Dictionary<string, object> { { "Value", value } };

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
