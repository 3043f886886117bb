// Stand-in for an outside get data connection plug-in: the user's issues from the help-desk server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using WorkflowForms.DataLoader;

namespace WorkflowForms.DataConnections
{
    /// <summary>
    /// Reads the issues of EngineConnection.UserName from the help desk of the engine at
    /// AppParameters.ServerUrl. Property Rows: one row per issue in the order HelpDeskDataPanel
    /// reads them (id, date, unread = status "New", finished = status "Closed", type, message,
    /// author (none), status).
    /// </summary>
    public class HelpDeskIssuesDataConnection : PrimaryGetDataConnection
    {
        private static readonly HttpClient httpClient = new HttpClient();

        private object[][] rows = new object[0][];

        public HelpDeskIssuesDataConnection(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
        }

        protected override async Task LoadData()
        {
            Uri issuesUri = new Uri(new Uri(WorkflowFormsApp.AppParameters.ServerUrl), "helpdesk/issues");
            string reply = await httpClient.GetStringAsync(issuesUri + "?user=" + Uri.EscapeDataString(EngineConnection.UserName ?? string.Empty));
            this.rows = JArray.Parse(reply).Select(issue => new object[]
            {
                (string)issue["id"], (DateTime)issue["date"], (string)issue["status"] == "New", (string)issue["status"] == "Closed",
                (string)issue["type"], (string)issue["message"], null, (string)issue["status"]
            }).ToArray();
        }

        public override void OnChange()
        {
            OnPropertyChange("Rows");
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            return this.rows;
        }
    }
}
