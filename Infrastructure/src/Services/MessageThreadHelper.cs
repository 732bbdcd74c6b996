using System;
using System.Collections.Generic;
using System.Linq;
using BogheCore;
using BogheCore.Model;
using BogheCore.Services;
using BogheCore.Services.Impl;
using BogheCore.Utils;
using Infrastructure.Services.Impl;

namespace Infrastructure.Services
{
    /// <summary>
    /// Message threads in the history: a thread is one conversation (its participants' URIs and a message
    /// kind) with a number that identifies it. SMS threads are in EventsSms, chats in EventsChat; EventsIm holds
    /// every thread, its Message threads are those of instant messages and file transfers.
    /// </summary>
    public static class MessageThreadHelper
    {
        private static readonly object Lock = new object();

        private static IHistoryService History => ((ServiceManager)Win32ServiceManager.SharedManager).HistoryService;

        public static List<HistoryEvent> ThreadList(IHistoryService history, MediaType type)
        {
            if (history == null)
            {
                return new List<HistoryEvent>();
            }
            switch (type)
            {
                case MediaType.Sms: return history.EventsSms;
                case MediaType.Chat: return history.EventsChat;
                default: return history.EventsIm.FindAll(e => e.MediaType == MediaType.Message);
            }
        }

        /// <summary>
        /// The id of the thread with these participants (joined URIs, any order) and kind; a new id when there is none yet.
        /// </summary>
        public static int GetThreadId(string uriOrUris, MediaType type)
        {
            IHistoryService history = History;
            lock (Lock)
            {
                HistoryMessageThread thread = ThreadList(history, type).OfType<HistoryMessageThread>()
                    .FirstOrDefault(t => SameParticipants(t.ThreadUris, uriOrUris));
                return thread?.ThreadId ?? NextThreadId(history);
            }
        }

        /// <summary>
        /// True when the two joined URI lists name the same participants (order, letter case and spaces aside).
        /// </summary>
        public static bool SameParticipants(string urisA, string urisB)
        {
            HashSet<string> a = Participants(urisA), b = Participants(urisB);
            return a.Count > 0 && a.SetEquals(b);
        }

        private static HashSet<string> Participants(string uris)
            => new HashSet<string>(StringUtils.GetListFromString(uris ?? string.Empty).Select(u => u.Trim().ToLowerInvariant()).Where(u => u.Length > 0));

        /// <summary>
        /// One more than the highest thread id in use (1 for an empty history).
        /// </summary>
        public static int NextThreadId(IHistoryService history)
        {
            int max = 0;
            if (history != null)
            {
                foreach (List<HistoryEvent> list in new[] { history.EventsIm, history.EventsSms, history.EventsChat })
                {
                    if (list != null && list.Count > 0)
                    {
                        max = Math.Max(max, list.Max(e => e?.ThreadId ?? 0));
                    }
                }
            }
            return max + 1;
        }

        /// <summary>
        /// Shows a participant's name and picture on the thread (one-to-one threads take the contact's name).
        /// </summary>
        public static void UpdateMessagingThreadDisplayName(string displayName, string avatar, MediaType type, int threadId)
        {
            IHistoryService history = History;
            HistoryMessageThread thread;
            lock (Lock)
            {
                thread = FindThread(history, threadId);
            }
            if (thread == null)
            {
                return;
            }
            bool changed = false;
            if (!thread.IsGroup && !string.IsNullOrEmpty(displayName) && thread.DisplayName != displayName)
            {
                thread.DisplayName = displayName;
                changed = true;
            }
            if (!string.IsNullOrEmpty(avatar) && thread.Avatar != avatar)
            {
                thread.Avatar = avatar;
                changed = true;
            }
            if (changed)
            {
                history.UpdateEvent(thread);
            }
        }

        /// <summary>
        /// The thread with this id, whatever its kind; it is created with this kind (and added to the history) when it does not exist.
        /// </summary>
        public static HistoryMessageThread GetMessagingThread(int threadId, string threadName, string uris, string numbers, bool isGroup, MediaType type)
        {
            IHistoryService history = History;
            lock (Lock)
            {
                HistoryMessageThread thread = FindThread(history, threadId);
                if (thread != null)
                {
                    return thread;
                }
                thread = new HistoryMessageThread(threadId, uris ?? string.Empty, ThreadKind(type))
                {
                    ThreadName = threadName ?? string.Empty,
                    IsGroup = isGroup,
                    Seen = true
                };
                if (!string.IsNullOrEmpty(numbers))
                {
                    thread.ThreadNumbers = numbers;
                }
                history?.AddEvent(thread);
                return thread;
            }
        }

        /// <summary>
        /// File transfers are kept in the instant-message threads.
        /// </summary>
        public static MediaType ThreadKind(MediaType type) => type == MediaType.FileTransfer ? MediaType.Message : type;

        /// <summary>
        /// A thread id names one thread, of any kind (a file sent from an SMS conversation carries the SMS thread's id).
        /// </summary>
        private static HistoryMessageThread FindThread(IHistoryService history, int threadId)
            => (history?.EventsIm ?? new List<HistoryEvent>()).OfType<HistoryMessageThread>().FirstOrDefault(t => t.ThreadId == threadId);
    }
}
