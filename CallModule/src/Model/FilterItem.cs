/*
 * Describes one filter entry as display text plus a status and media pair fixed at construction.
 * Only the text and the enabled flag can change afterwards.
 */
using BogheCore;
using BogheCore.Model;

namespace CallModule.Model
{
    public class FilterItem
    {
        /// <summary>
        /// Readonly, so an item's status and media never change once it is built.
        /// </summary>
        private readonly HistoryEvent.StatusType _status;
        private readonly MediaType _media;

        public FilterItem(string text, HistoryEvent.StatusType status, MediaType media)
        {
            this.Text = text;
            this._status = status;
            this._media = media;
        }

        public string Text { get; set; }

        public HistoryEvent.StatusType Status
        {
            get { return this._status; }
        }

        public MediaType Media
        {
            get { return this._media; }
        }

        /// <summary>
        /// Starts false until a caller sets it.
        /// </summary>
        public bool IsEnabled { get; set; }
    }
}
