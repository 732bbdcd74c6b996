// Stand-in for the Exchange Web Services connection (the Exchange server can't be had): it holds the sync state of the contact service's ExchangeServer stand-in.
namespace Infrastructure.Exchange
{
    /// <summary>
    /// The client's Exchange connection. SyncState is the incremental-sync marker the contacts screen stores
    /// and hands back; the contact service's SyncExchangeContacts starts from it and moves it on.
    /// </summary>
    public class ExchangeWebService
    {
        public static ExchangeWebService Instance { get; } = new ExchangeWebService();

        private ExchangeWebService() { }

        public string SyncState
        {
            get { return BogheCore.Services.Impl.ExchangeServer.SyncState; }
            set { BogheCore.Services.Impl.ExchangeServer.SyncState = value; }
        }
    }
}
