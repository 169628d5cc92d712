/*
 * Runs async delegates to completion from synchronous code by starting each on the default
 * thread-pool scheduler, away from the caller's synchronization context, then blocking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galvoza
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
        TaskCreationOptions.None,
        TaskContinuationOptions.None,
        TaskScheduler.Default);

        /// <summary>
        /// Unwrap flattens the nested task that StartNew returns, and GetResult rethrows the
        /// delegate's own exception rather than an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        => _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        public static void RunSync(Func<Task> func)
            => _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

    }
}
