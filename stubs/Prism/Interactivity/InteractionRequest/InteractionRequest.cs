// Stand-in for Prism written for this project: an interaction request, which the view showing it answers by handling Raised.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequest<T> where T : Confirmation
    {
        /// <summary>
        /// The view shows Context and calls Callback once the user has answered.
        /// </summary>
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context, Action<T> callback) =>
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Confirmation context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public Confirmation Context { get; }
        public Action Callback { get; }
    }
}
