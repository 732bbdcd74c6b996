// Stand-in for the Exchange Web Services connection (the Exchange server can't be had): it keeps the sync state only.
namespace Infrastructure.Exchange
{
    /// <summary>
    /// The client's Exchange connection. SyncState is the incremental-sync marker the contacts screen stores
    /// and hands back; with no server, nothing is fetched and the marker stays as it was set.
    /// </summary>
    public class ExchangeWebService
    {
        public static ExchangeWebService Instance { get; } = new ExchangeWebService();

        private ExchangeWebService() { }

        public string SyncState { get; set; }
    }
}
