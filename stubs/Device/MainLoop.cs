// Part of the stand-in device: Android's main thread. Posted work runs here in order, and
// Settle returns once the app's posted work and its running async void methods are all done.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _operations;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            _queue.Add(() => { });
        }

        /// <summary>
        /// Runs posted work until nothing is left or running. While the app waits for more than a
        /// second, stillWaiting is called once; after a minute of silence it stops waiting.
        /// </summary>
        public void Settle(Action stillWaiting)
        {
            var toldWaiting = false;
            while (true)
            {
                var busy = Volatile.Read(ref _operations) > 0;
                if (_queue.TryTake(out var action, busy ? (toldWaiting ? 60000 : 1000) : 30))
                {
                    action();
                    continue;
                }
                if (!busy || toldWaiting)
                    return;
                toldWaiting = true;
                stillWaiting();
            }
        }
    }
}
