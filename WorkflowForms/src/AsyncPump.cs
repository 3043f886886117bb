/*
 * Installs a private synchronization context, starts the async function and drains that context's
 * queue on the calling thread. A thread-pool continuation marks the queue complete once the task
 * ends, and the previous context is restored in finally even when the function throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WorkflowForms
{
    /// <summary>
    /// Runs an async method to its end on the calling thread: its continuations are queued to this thread
    /// and run here until the task completes. Its exception is rethrown.
    /// </summary>
    public static class AsyncPump
    {
        public static void Run(Func<Task> func)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            var context = new SingleThreadSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Task task = func();
                // This continuation runs on the default scheduler, not on the pumping context, so
                // completion is signalled while this thread is blocked draining the queue.
                task.ContinueWith(_ => context.Complete(), TaskScheduler.Default);
                context.RunOnCurrentThread();
                // The task has already finished here; GetResult rethrows its exception itself
                // rather than wrapped in an AggregateException.
                task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private sealed class SingleThreadSynchronizationContext : SynchronizationContext
        {
            private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                throw new NotSupportedException();
            }

            public void RunOnCurrentThread()
            {
                // Blocks while the queue is empty, and ends once CompleteAdding has been called
                // and every queued item has run.
                foreach (var workItem in queue.GetConsumingEnumerable())
                    workItem.Key(workItem.Value);
            }

            public void Complete()
            {
                queue.CompleteAdding();
            }
        }
    }
}
