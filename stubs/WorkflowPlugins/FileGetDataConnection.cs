// Stand-in for an outside get data connection plug-in: reads name/value rows from a text file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using WorkflowForms.DataLoader;

namespace WorkflowForms.DataConnections
{
    /// <summary>
    /// XML: Path of a file (relative to the form) with one "name TAB value" row per line.
    /// Properties: Data (the rows), RowCount, and any row's name (its value).
    /// </summary>
    public class FileGetDataConnection : PrimaryGetDataConnection
    {
        private string path;
        private object[][] rows = new object[0][];

        public FileGetDataConnection(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.path = form.GetPath(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Path"));
        }

        protected override async Task LoadData()
        {
            string[] lines = File.Exists(this.path) ? await Task.Run(() => File.ReadAllLines(this.path)) : new string[0];
            this.rows = lines.Where(l => l.Length > 0).Select(l => l.Split('\t').Cast<object>().ToArray()).ToArray();
        }

        public override void OnChange()
        {
            OnPropertyChange("Data");
            OnPropertyChange("RowCount");
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName == "Data")
                return this.rows;
            if (propertyName == "RowCount")
                return this.rows.Length;
            return this.rows.FirstOrDefault(r => (string)r[0] == propertyName)?.ElementAtOrDefault(1);
        }
    }
}
