// Stand-in for an outside set data connection plug-in: writes name/value rows to a text file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace WorkflowForms.DataConnections
{
    /// <summary>
    /// XML: Path of a file (relative to the form). Setting a property writes the row "name TAB
    /// value" to the file, in place of the row of the same name.
    /// </summary>
    public class FileSetDataConnection : AbstractDataConnection, ISetDataConnection
    {
        private string path;

        public FileSetDataConnection(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.path = form.GetPath(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Path"));
        }

        public void SetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            List<string> lines = File.Exists(this.path) ? File.ReadAllLines(this.path).ToList() : new List<string>();
            lines.RemoveAll(l => l.Split('\t')[0] == propertyName);
            lines.Add(propertyName + "\t" + ValueConverter.GetStringValue(parameters["Value"]));
            File.WriteAllLines(this.path, lines);
            OnPropertyChange(propertyName);
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            string line = File.Exists(this.path) ? File.ReadAllLines(this.path).FirstOrDefault(l => l.Split('\t')[0] == propertyName) : null;
            return line?.Substring(propertyName.Length + 1);
        }

        public override void OnChange()
        {
        }
    }
}
