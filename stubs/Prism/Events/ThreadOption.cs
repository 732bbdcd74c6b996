// Stand-in for Prism written for this project: the thread a subscriber is called on.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        /// <summary>
        /// Through the SynchronizationContext captured when the EventAggregator was created (directly when there was none).
        /// </summary>
        UIThread,
        BackgroundThread
    }
}
