/*
 * Builds the list of codecs the SIP stack supports and uses it in two ways: it turns a server's
 * codec names into a bitmask of codec ids, and it applies each account's configured codec order to
 * the matching SIP service. Codec names are matched against Codec.Name without regard to case.
 * UpdateCodecs and SetCodecsPriority both fill the shared _codecs list through LoadAllCodecList
 * before they match names. UpdateVideo picks an index for the preferred video size from the HD
 * flag, and SaveVideoSettings stores that size in configuration and applies it to the media
 * defaults. The video path and the codec loading in UpdateCodecs log their exceptions and return
 * an empty string or 0 instead of throwing.
 */
using BogheCore.Helper;
using static BogheCore.Model.Configuration;
using BogheCore.Services;
using Infrastructure.Support;
using Infrastructure.Services;
using Infrastructure.Services.Impl;
using log4net;
using System;
using System.Collections.Generic;
using org.doubango.tinyWRAP;

namespace LoginModule.Model
{
    public class CodecHelper
    {
        /// <summary>
        /// Stays empty until UpdateCodecs or SetCodecsPriority calls LoadAllCodecList.
        /// </summary>
        private List<Codec> _codecs;
        private IConfigurationService _configurationService;
        /// <summary>
        /// Entry i is matched by position to the configuration section "ACCOUNT" + (i + 1) in
        /// SetCodecsPriority.
        /// </summary>
        private List<ISipService> _sipServiceCollection;

        public CodecHelper()
        {
            _codecs = new List<Codec>();
            // Both services come from the shared manager.
            _configurationService = Win32ServiceManager.SharedManager.ConfigurationService;
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
        }

        /// <summary>
        /// Returns the name of the chosen video size, or an empty string if saving it failed.
        /// </summary>
        public string UpdateVideo()
        {
            MissingMedia.IsThereCamera();
            PreferredVideoSize = Constants.HdVideoEnabled ? 2 : 1;
            try
            {
                return SaveVideoSettings();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// An index into PrefVideoSize._prefVideoSizeValues, and only UpdateVideo sets it, to 1 or
        /// 2.
        /// </summary>
        private int PreferredVideoSize { get; set; }

        private string SaveVideoSettings()
        {
            try
            {
                // An index outside the table throws here, and the catch turns that into a logged
                // error and an empty result.
                tmedia_pref_video_size_t videoSize = PrefVideoSize._prefVideoSizeValues[PreferredVideoSize].Value;

                // The size is stored under the NETWORK folder and also set as the media session
                // default, so saved settings and live calls use the same value.
                _configurationService.Set(ConfFolder.NETWORK, ConfEntry.pref_video_size, videoSize.ToString());
                MediaSessionMgr.defaultsSetPrefVideoSize(videoSize);
                return videoSize.ToString();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the bitwise OR of the ids of the known codecs named in _serverCodecs. For
        /// example, ["pcma", "G722"] gives pcma | g722. Names the stack does not know add nothing.
        /// An empty list returns 0 after the codecs are reloaded, and a null list throws inside the
        /// try, which logs the error and returns 0.
        /// </summary>
        public int UpdateCodecs(List<string> _serverCodecs)
        {
            try
            {
                // Each reload creates new Codec objects, so IsEnabled flags set by an earlier call
                // are lost.
                LoadAllCodecList();

                if (_serverCodecs.Count == 0)
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return 0;
            }

            tdav_codec_id_t codecid = tdav_codec_id_t.tdav_codec_id_none;

            foreach (string codec in _serverCodecs)
            {
                foreach (Codec knownCodec in _codecs)
                {
                    if (knownCodec.Name.ToLower().Equals(codec.ToLower()))
                    {
                        knownCodec.IsEnabled = true;
                        // A name that appears twice in the server list ORs the same bit again and
                        // changes nothing.
                        codecid = codecid | knownCodec.Id;
                    }
                }
            }
            return (int) codecid;
        }

        /// <summary>
        /// NumOfSipServices must not exceed the number of services in the collection, or the list
        /// indexer throws. Nothing here catches exceptions.
        /// </summary>
        public void SetCodecsPriority(int NumOfSipServices)
        {
            char[] sep = new char[1] { ',' };
            // The services are made at login, after this helper: take the current list. The
            // container gives Parse its own helper, so this one may not have loaded the codecs yet.
            _sipServiceCollection = Win32ServiceManager.SharedManager.SipServiceCollection;
            // Loads the codecs only when this instance has none yet, and keeps a list loaded
            // earlier.
            if (_codecs.Count == 0)
            {
                LoadAllCodecList();
            }

            
            for (int i = 0; i < NumOfSipServices; i++)
            {
                string codecPriority;
                string videoPriority;

                // Account sections are numbered from 1, so service 0 reads ACCOUNT1. A missing
                // entry gives an empty string, which sets no priorities.
                codecPriority = _configurationService.Get("ACCOUNT" + (i + 1), ConfEntry.AudioCodecs, string.Empty);
                videoPriority = _configurationService.Get("ACCOUNT" + (i + 1), ConfEntry.VideoCodecs, string.Empty);
                   
                

                // Priorities follow the order in the list, counting from 0, and only names that
                // match a known codec use a slot. For example, "PCMU,foo,G722" gives PCMU 0 and
                // G722 1.
                int priority = 0;
                foreach (string codec in codecPriority.Split(sep, StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (Codec knownCodec in _codecs)
                    {
                        if (knownCodec.Name.ToLower() == codec.ToLower())
                        {
                            _sipServiceCollection[i].SetCodecPriority(knownCodec.Id, priority);
                            priority++;
                        }
                    }
                }

                // Video numbering starts again at 0, so the first video codec and the first audio
                // codec both get priority 0 on the same service.
                priority = 0;
                foreach (string video in videoPriority.Split(sep, StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (Codec knownCodec in _codecs)
                    {
                        if (knownCodec.Name.ToLower() == video.ToLower())
                        {
                            _sipServiceCollection[i].SetCodecPriority(knownCodec.Id, priority);
                            priority++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// G722, PCMA and PCMU are added every time, and every other codec only if the stack
        /// reports it as supported. The order of this list is the order in which the matching loops
        /// check codecs.
        /// </summary>
        private void LoadAllCodecList()
        {
            _codecs = new List<Codec>(new []
                      {
                          new Codec("G722", "G.722 (16 KHz)", tdav_codec_id_t.tdav_codec_id_g722), 
                          new Codec("PCMA", "PCMA (8 KHz)", tdav_codec_id_t.tdav_codec_id_pcma),
                          new Codec("PCMU", "PCMU (8 KHz)", tdav_codec_id_t.tdav_codec_id_pcmu), 
                      });

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_gsm)) 
                _codecs.Add(new Codec("GSM", "GSM (8 KHz)", tdav_codec_id_t.tdav_codec_id_gsm));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_amr_nb_oa)) 
                _codecs.Add(new Codec("AMR_NB_OA", "AMR Narrow Band Octet Aligned (8 KHz)", tdav_codec_id_t.tdav_codec_id_amr_nb_oa));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_amr_nb_be)) 
                _codecs.Add(new Codec("AMR_NB_BE", "AMR Narrow Band Bandwidth Efficient (8 KHz)", tdav_codec_id_t.tdav_codec_id_amr_nb_be));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_ilbc)) 
                _codecs.Add(new Codec("ILBC", "internet Low Bitrate Codec (8 KHz)", tdav_codec_id_t.tdav_codec_id_ilbc));

            // A single check on the narrowband id adds all three Speex variants.
            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_speex_nb))
            {
                _codecs.Add(new Codec("Speex_NB", "Speex (8 KHz)", tdav_codec_id_t.tdav_codec_id_speex_nb));
                _codecs.Add(new Codec("Speex_WB", "Speex (16 KHz)", tdav_codec_id_t.tdav_codec_id_speex_wb));
                _codecs.Add(new Codec("Speex_UWB", "Speex (32 KHz)", tdav_codec_id_t.tdav_codec_id_speex_uwb));
            }

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_g729ab))
                _codecs.Add(new Codec("G729AB", "G729 Annex A/B (8 KHz)", tdav_codec_id_t.tdav_codec_id_g729ab));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_opus))
                _codecs.Add(new Codec("OPUS", "Opus (8 - 48 KHz)", tdav_codec_id_t.tdav_codec_id_opus));


            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_h264_bp)) 
                _codecs.Add(new Codec("H264BP", "H.264 Base Profile", tdav_codec_id_t.tdav_codec_id_h264_bp));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_h264_mp)) 
                _codecs.Add(new Codec("H264MP", "H.264 Main Profile", tdav_codec_id_t.tdav_codec_id_h264_mp));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_vp8)) 
                _codecs.Add(new Codec("VP8", "Google's VP8", tdav_codec_id_t.tdav_codec_id_vp8));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_mp4ves_es)) 
                _codecs.Add(new Codec("MP4VES", "MPEG-4 Part 2", tdav_codec_id_t.tdav_codec_id_mp4ves_es));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_theora)) 
                _codecs.Add(new Codec("Theora", "Theora", tdav_codec_id_t.tdav_codec_id_theora));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_h263))
                _codecs.Add(new Codec("H263", "H.263", tdav_codec_id_t.tdav_codec_id_h263));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_h263p))
                _codecs.Add(new Codec("H263P", "H.263-1998", tdav_codec_id_t.tdav_codec_id_h263p));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_h263pp))
                _codecs.Add(new Codec("H263PP", "H.263-2000", tdav_codec_id_t.tdav_codec_id_h263pp));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_red)) 
                _codecs.Add(new Codec("RED", "Redundant data", tdav_codec_id_t.tdav_codec_id_red));

            if (SipStack.isCodecSupported(tdav_codec_id_t.tdav_codec_id_t140)) 
                _codecs.Add(new Codec("T140", "Realtime text", tdav_codec_id_t.tdav_codec_id_t140));
        }

        /// <summary>
        /// One logger serves every instance and both video methods.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(CodecHelper));
    }
}
