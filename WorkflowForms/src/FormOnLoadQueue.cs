using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms
{
    /// <summary>
    /// Orders the loading of a form's get data connections: a connection loads after the
    /// connections it reads, directly or through parameters and other parts (their
    /// dependencies).
    /// </summary>
    public class FormOnLoadQueue
    {
        private readonly Dictionary<string, IGetDataConnection> dataConnections;
        private readonly Dictionary<IGetDataConnection, Task> loads = new Dictionary<IGetDataConnection, Task>();
        private Dictionary<IGetDataConnection, int> levels;

        public FormOnLoadQueue(Dictionary<string, IGetDataConnection> dataConnections)
        {
            this.dataConnections = dataConnections;
        }

        /// <summary>
        /// Groups in loading order, each in the order of the XML: a connection is one group after
        /// the last connection it reads; connections that read each other in a circle do not wait
        /// for each other.
        /// </summary>
        public List<List<IGetDataConnection>> GetListQueue()
        {
            Dictionary<IGetDataConnection, int> levels = GetLevels();
            return this.dataConnections.Values.GroupBy(dc => levels[dc]).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
        }

        /// <summary>
        /// All connections at once; each one's PostInit waits until the connections it reads
        /// (those of earlier groups) have loaded, and loads only once. In debug mode the loading
        /// time of each is measured.
        /// </summary>
        public IEnumerable<IGetDataConnection> GetSmartQueue(bool isDebugMode)
        {
            return this.dataConnections.Values.Select(dc => (IGetDataConnection)new QueuedDataConnection(this, dc, isDebugMode)).ToList();
        }

        /// <summary>
        /// Forgets the loads started through the smart queue.
        /// </summary>
        public void ClearOut()
        {
            this.loads.Clear();
        }

        private Dictionary<IGetDataConnection, int> GetLevels()
        {
            if (this.levels == null)
            {
                this.levels = new Dictionary<IGetDataConnection, int>();
                foreach (IGetDataConnection dataConnection in this.dataConnections.Values)
                    GetLevel(dataConnection, new HashSet<IGetDataConnection>());
            }
            return this.levels;
        }

        private int GetLevel(IGetDataConnection dataConnection, HashSet<IGetDataConnection> path)
        {
            if (this.levels.TryGetValue(dataConnection, out int level))
                return level;
            path.Add(dataConnection);
            foreach (IGetDataConnection source in GetSources(dataConnection))
                if (!path.Contains(source))
                    level = Math.Max(level, GetLevel(source, path) + 1);
            path.Remove(dataConnection);
            this.levels[dataConnection] = level;
            return level;
        }

        /// <summary>
        /// The form's get connections that the connection reads; the search goes through the
        /// dependencies of other parts but stops at each connection found.
        /// </summary>
        private IEnumerable<IGetDataConnection> GetSources(IGetDataConnection dataConnection)
        {
            HashSet<IGetDataConnection> sources = new HashSet<IGetDataConnection>();
            HashSet<IDependable> seen = new HashSet<IDependable>();
            Stack<IDependable> stack = new Stack<IDependable>();
            if (dataConnection is IDependable dependable)
                stack.Push(dependable);
            while (stack.Count > 0)
            {
                foreach (IDependable dependency in stack.Pop().Dependencies)
                {
                    if (dependency == dataConnection || !seen.Add(dependency))
                        continue;
                    if (dependency is IGetDataConnection source && this.dataConnections.ContainsValue(source))
                        sources.Add(source);
                    else
                        stack.Push(dependency);
                }
            }
            return sources;
        }

        private Task Load(IGetDataConnection dataConnection, bool isDebugMode)
        {
            if (!this.loads.TryGetValue(dataConnection, out Task load))
            {
                load = LoadAfterSources(dataConnection, isDebugMode);
                this.loads[dataConnection] = load;
            }
            return load;
        }

        private async Task LoadAfterSources(IGetDataConnection dataConnection, bool isDebugMode)
        {
            Dictionary<IGetDataConnection, int> levels = GetLevels();
            await Task.WhenAll(GetSources(dataConnection).Where(s => levels[s] < levels[dataConnection]).Select(s => Load(s, isDebugMode)).ToList());
            if (isDebugMode)
                FormObjects.DebugTimeChecker.Start(dataConnection.Name);
            await dataConnection.PostInit();
            if (isDebugMode)
                FormObjects.DebugTimeChecker.Check(dataConnection.Name);
        }

        /// <summary>
        /// A connection of the smart queue: PostInit goes through the queue, the rest to the
        /// connection.
        /// </summary>
        private class QueuedDataConnection : IGetDataConnection
        {
            private readonly FormOnLoadQueue queue;
            private readonly IGetDataConnection dataConnection;
            private readonly bool isDebugMode;

            public QueuedDataConnection(FormOnLoadQueue queue, IGetDataConnection dataConnection, bool isDebugMode)
            {
                this.queue = queue;
                this.dataConnection = dataConnection;
                this.isDebugMode = isDebugMode;
            }

            public event PropertyChangeHandler PropertyChange
            {
                add { this.dataConnection.PropertyChange += value; }
                remove { this.dataConnection.PropertyChange -= value; }
            }

            public string Name => this.dataConnection.Name;
            public bool IsInitialized => this.dataConnection.IsInitialized;
            public Task PostInit() => this.queue.Load(this.dataConnection, this.isDebugMode);
            public object GetProperty(string propertyName, Dictionary<string, object> parameters) => this.dataConnection.GetProperty(propertyName, parameters);
            public void Init(XmlNode node, IWorkflowForm form) => this.dataConnection.Init(node, form);
            public void OnChange() => this.dataConnection.OnChange();
            public void SendPropertiesChanges(IWorkflowForm form) => this.dataConnection.SendPropertiesChanges(form);
        }
    }
}
