using System.Threading.Tasks;
using System.Xml;
using WorkflowForms.DataConnections;

namespace WorkflowForms.DataLoader
{
    /// <summary>
    /// A get data connection whose loading can join a DataLoaderQueue, which loads the data of
    /// several connections at once. LoadData reads the data; OnChange announces it.
    /// </summary>
    public abstract class PrimaryGetDataConnection : AbstractDataConnection, IGetDataConnection
    {
        protected PrimaryGetDataConnection(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected internal abstract Task LoadData();

        public async Task PostInit()
        {
            await LoadData();
            OnChange();
        }

        public void AddToQueue(DataLoaderQueue queue)
        {
            queue.Add(this);
        }
    }
}
