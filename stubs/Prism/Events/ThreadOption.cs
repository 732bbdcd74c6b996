// Stand-in for Prism written for this project: the thread a subscriber is called on.
namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,
        /// <summary>Through the SynchronizationContext captured when the EventAggregator was created (directly when there was none).</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }
}
