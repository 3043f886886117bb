using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WorkflowForms.DataLoader
{
    /// <summary>
    /// Primary get data connections whose data is loaded together.
    /// </summary>
    public class DataLoaderQueue
    {
        private readonly List<PrimaryGetDataConnection> dataConnections = new List<PrimaryGetDataConnection>();

        internal void Add(PrimaryGetDataConnection dataConnection)
        {
            this.dataConnections.Add(dataConnection);
        }

        /// <summary>
        /// Loads the data of all queued connections at the same time and announces it once all
        /// of it is there; the queue is empty afterwards.
        /// </summary>
        public async Task Load()
        {
            PrimaryGetDataConnection[] queued = this.dataConnections.ToArray();
            this.dataConnections.Clear();
            await Task.WhenAll(queued.Select(dc => dc.LoadData()));
            foreach (PrimaryGetDataConnection dataConnection in queued)
                dataConnection.OnChange();
        }
    }
}
