// Stand-in for an outside command plug-in: sends a new issue to the help-desk server.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: the elements Type and Message with the data bindings of the issue's type and text. The
    /// issue is sent for EngineConnection.UserName to the help desk of the engine at
    /// AppParameters.ServerUrl; a refusal of the server throws.
    /// </summary>
    public class HelpDeskAddIssueCommand : AbstractCommand
    {
        private static readonly HttpClient httpClient = new HttpClient();

        private IDataBinding type;
        private IDataBinding message;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            DataBindingProvider provider = new DataBindingProvider();
            this.type = XmlParser.GetElementDataBinding(this, form, node, provider, "Type", this.name, null);
            this.message = XmlParser.GetElementDataBinding(this, form, node, provider, "Message", this.name, null);
        }

        public override async Task Execute()
        {
            Uri issuesUri = new Uri(new Uri(WorkflowFormsApp.AppParameters.ServerUrl), "helpdesk/issues");
            JObject issue = new JObject
            {
                ["user"] = EngineConnection.UserName ?? string.Empty,
                ["type"] = this.type?.GetStringValue(),
                ["message"] = this.message?.GetStringValue()
            };
            HttpResponseMessage response = await httpClient.PostAsync(issuesUri, new StringContent(issue.ToString(), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
        }
    }
}
