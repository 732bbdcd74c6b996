// Stand-in for the SIP client core's native SIP/media stack wrapper (org.doubango.tinyWRAP), written for this project: no native code, settings are kept in memory.
using System.Collections.Generic;

namespace org.doubango.tinyWRAP
{
    /// <summary>
    /// Audio and video codecs as flag bits, so several can be OR-ed into one value.
    /// </summary>
    [System.Flags]
    public enum tdav_codec_id_t
    {
        tdav_codec_id_none = 0,
        tdav_codec_id_amr_nb_oa = 1 << 0,
        tdav_codec_id_amr_nb_be = 1 << 1,
        tdav_codec_id_gsm = 1 << 4,
        tdav_codec_id_pcma = 1 << 5,
        tdav_codec_id_pcmu = 1 << 6,
        tdav_codec_id_ilbc = 1 << 7,
        tdav_codec_id_speex_nb = 1 << 8,
        tdav_codec_id_speex_wb = 1 << 9,
        tdav_codec_id_speex_uwb = 1 << 10,
        tdav_codec_id_g729ab = 1 << 11,
        tdav_codec_id_g722 = 1 << 12,
        tdav_codec_id_opus = 1 << 13,
        tdav_codec_id_h263 = 1 << 15,
        tdav_codec_id_h263p = 1 << 16,
        tdav_codec_id_h263pp = 1 << 17,
        tdav_codec_id_h264_bp = 1 << 18,
        tdav_codec_id_h264_mp = 1 << 19,
        tdav_codec_id_theora = 1 << 21,
        tdav_codec_id_mp4ves_es = 1 << 22,
        tdav_codec_id_vp8 = 1 << 23,
        tdav_codec_id_t140 = 1 << 24,
        tdav_codec_id_red = 1 << 25,
    }

    /// <summary>
    /// Codec ids as the media layer names them.
    /// </summary>
    public enum tmedia_codec_id_t
    {
        tmedia_codec_id_none = 0,
        tmedia_codec_id_mp4ves_es,
        tmedia_codec_id_vp8,
    }

    public enum tmedia_pref_video_size_t
    {
        tmedia_pref_video_size_qvga,
        tmedia_pref_video_size_vga,
        tmedia_pref_video_size_720p,
        tmedia_pref_video_size_1080p,
    }

    public enum twrap_media_type_t
    {
        twrap_media_video = 2,
    }

    /// <summary>
    /// Media settings of one session and the process-wide default video size: the media engine stood in for here keeps none, so only the arguments are checked.
    /// </summary>
    public class MediaSessionMgr
    {
        /// <summary>
        /// Ranks a media codec (0 = first choice).
        /// </summary>
        public static bool setCodecPriority(tmedia_codec_id_t codec, int priority) => codec != tmedia_codec_id_t.tmedia_codec_id_none && priority >= 0;

        public static bool defaultsSetPrefVideoSize(tmedia_pref_video_size_t size) => true;

        public bool consumerSetInt64(twrap_media_type_t media, string key, long value) => !string.IsNullOrEmpty(key);

        public bool producerSetInt64(twrap_media_type_t media, string key, long value) => !string.IsNullOrEmpty(key);
    }

    /// <summary>
    /// Process-wide stack facts: which codecs exist and their priorities.
    /// </summary>
    public class SipStack
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<tdav_codec_id_t, int> Priorities = new Dictionary<tdav_codec_id_t, int>();

        /// <summary>
        /// Codecs this stack offers: every known codec.
        /// </summary>
        private const tdav_codec_id_t SupportedCodecs = (tdav_codec_id_t)((1 << 26) - 1);

        public static bool isCodecSupported(tdav_codec_id_t codec) =>
            codec != tdav_codec_id_t.tdav_codec_id_none && (SupportedCodecs & codec) == codec;

        /// <summary>
        /// Sets the rank of one codec (0 = first choice); refused for none, unsupported or several at once.
        /// </summary>
        public static bool setCodecPriority(tdav_codec_id_t codec, int priority)
        {
            if (!isCodecSupported(codec) || ((int)codec & ((int)codec - 1)) != 0 || priority < 0)
            {
                return false;
            }
            lock (Sync)
            {
                Priorities[codec] = priority;
            }
            return true;
        }

        /// <summary>
        /// Priority set for the codec, or -1 when none was set.
        /// </summary>
        public static int getCodecPriority(tdav_codec_id_t codec)
        {
            lock (Sync)
            {
                return Priorities.TryGetValue(codec, out var p) ? p : -1;
            }
        }
    }
}
