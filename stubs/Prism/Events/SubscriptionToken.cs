// Stand-in for Prism written for this project: the handle of one subscription.
using System;

namespace Prism.Events
{
    /// <summary>
    /// Identifies a subscription; disposing it unsubscribes.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            _unsubscribe = unsubscribeAction;
        }

        public void Dispose()
        {
            var unsubscribe = _unsubscribe;
            _unsubscribe = null;
            unsubscribe?.Invoke(this);
        }
    }
}
