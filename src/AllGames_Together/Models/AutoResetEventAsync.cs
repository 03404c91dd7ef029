using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AllGames_Together.Models
{
    /// <summary>
    /// Awaitable auto-reset signal: each Set releases at most one waiter, and a Set with no live
    /// waiter leaves the signal set for the next WaitAsync.
    /// </summary>
    public sealed class AutoResetEventAsync
    {
        private static readonly Task<bool> Completed = Task.FromResult(true);
        private readonly ConcurrentQueue<TaskCompletionSource<bool>> handlers = new ConcurrentQueue<TaskCompletionSource<bool>>();
        private int isSet;

        public AutoResetEventAsync(bool initialState)
        {
            isSet = initialState ? 1 : 0;
        }

        public void Set()
        {
            if (TrySet())
            {
                TaskCompletionSource<bool> handler;
                // Waiters already completed or canceled are dropped from the queue until a live
                // one is found.
                while (handlers.TryDequeue(out handler))
                {
                    if (CheckIfAlive(handler))
                    {
                        lock (handler)
                        {
                            // Rechecked under the lock because a cancellation callback may have
                            // completed the handler after the first check.
                            if (!CheckIfAlive(handler)) continue;
                            // If another waiter's fast path already consumed the set state, the
                            // handler goes back into the queue to await a later Set.
                            if (TryReset())
                            {
                                handler.SetResult(true);
                                break;
                            }
                            handlers.Enqueue(handler);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the 0 to 1 transition counts, so a second Set while already set wakes nobody extra.
        /// </summary>
        private bool TrySet() => Interlocked.CompareExchange(ref isSet, 1, 0) == 0;

        public Task WaitAsync() => WaitAsync(CancellationToken.None);

        public Task WaitAsync(CancellationToken cancellationToken)
        {
            // Fast path - was already set.
            if (TryReset()) return Completed;

            cancellationToken.ThrowIfCancellationRequested();

            // Slow path - create a new handler.
            var handler = new TaskCompletionSource<bool>(false);
            handlers.Enqueue(handler);

            // Second fast path - without this we'd have a race condition between the time we created the handler and the time we enqueued it in which time someone could have called Set():
            if (CheckIfAlive(handler))
            {
                lock (handler)
                {
                    if (CheckIfAlive(handler) && TryReset())
                    {
                        handler.SetResult(true);
                        return handler.Task;
                    }
                }
            }

            // A handler that stays queued after cancellation is discarded later by Set's liveness
            // check. The registration is released once the handler completes either way.
            var registration = cancellationToken.Register(() =>
            {
                // We're using cancellation, meaning we can't use only TryReset to know if we can transition the handler to canceled, because someone might have called Set.
                if (CheckIfAlive(handler))
                {
                    lock (handler)
                    {
                        if (CheckIfAlive(handler))
                        {
                            handler.SetCanceled();
                        }
                    }
                }
            });
            handler.Task.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
            return handler.Task;
        }

        private static bool CheckIfAlive(TaskCompletionSource<bool> handler)
        {
            // A TaskCompletionSource task remains WaitingForActivation until it is completed or
            // canceled.
            return handler.Task.Status == TaskStatus.WaitingForActivation;
        }

        /// <summary>
        /// Atomically consumes the set state, so only one caller can win each Set.
        /// </summary>
        private bool TryReset() => Interlocked.CompareExchange(ref isSet, 0, 1) == 1;
    }
}
