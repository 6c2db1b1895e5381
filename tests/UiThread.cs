using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace USBScan.Tests
{
    /// <summary>
    /// Runs an async action on one thread that handles everything posted to it in order, as the
    /// app's UI thread runs the view model's commands.
    /// </summary>
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public static void Run(Func<Task> action)
        {
            var context = new UiThread();
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                SetSynchronizationContext(context);
                var task = action();
                task.ContinueWith(_ => context._queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var (callback, state) in context._queue.GetConsumingEnumerable())
                {
                    callback(state);
                }
                if (task.IsFaulted)
                {
                    error = ExceptionDispatchInfo.Capture(task.Exception.InnerException);
                }
            });
            thread.Start();
            thread.Join();
            error?.Throw();
        }
    }
}
