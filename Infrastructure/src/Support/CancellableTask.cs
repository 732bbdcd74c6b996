using System;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Support
{
    /// <summary>
    /// A delayed action that can be called off: Run(ms) calls the action (with null) after the delay unless
    /// Cancel() comes first. A new Run replaces a pending one. The action runs on a pool thread.
    /// </summary>
    public class CancellableTask
    {
        private readonly Action<object> _onElapsed;
        private readonly object _lock = new object();
        private CancellationTokenSource _pending;

        public CancellableTask(Action<object> onElapsed)
        {
            _onElapsed = onElapsed ?? throw new ArgumentNullException(nameof(onElapsed));
        }

        public void Run(int delayMs)
        {
            var cts = new CancellationTokenSource();
            lock (_lock)
            {
                _pending?.Cancel();
                _pending = cts;
            }
            Task.Delay(Math.Max(0, delayMs), cts.Token).ContinueWith(t =>
            {
                lock (_lock)
                {
                    if (t.IsCanceled || _pending != cts)
                    {
                        return;
                    }
                    _pending = null;
                }
                _onElapsed(null);
            }, TaskScheduler.Default);
        }

        public void Cancel()
        {
            lock (_lock)
            {
                _pending?.Cancel();
                _pending = null;
            }
        }
    }
}
