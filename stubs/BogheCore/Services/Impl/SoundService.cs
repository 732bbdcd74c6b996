// Stand-in for the SIP client core (BogheCore), written for this project: sound playback with the framework's wave player.
using System;
using System.IO;
using System.Media;

namespace BogheCore.Services.Impl
{
    /// <summary>Plays sounds with the framework's wave player; the ringtone comes from RingToneSource (nothing plays without it).</summary>
    public class SoundService : ISoundService
    {
        private SoundPlayer _ringTone, _sample;

        /// <summary>Gives the ringtone as a wave stream.</summary>
        public Func<Stream> RingToneSource { get; set; }
        public bool IsRingTonePlaying { get; private set; }
        public bool IsSamplePlaying { get; private set; }

        public virtual void PlayRingTone(bool loop)
        {
            StopRingTone();
            _ringTone = Play(RingToneSource?.Invoke(), loop);
            IsRingTonePlaying = _ringTone != null;
        }

        public virtual void StopRingTone()
        {
            Stop(ref _ringTone);
            IsRingTonePlaying = false;
        }

        public virtual void PlaySample(Stream sound)
        {
            StopSample();
            _sample = Play(sound, false);
            IsSamplePlaying = _sample != null;
        }

        public virtual void StopSample()
        {
            Stop(ref _sample);
            IsSamplePlaying = false;
        }

        private static SoundPlayer Play(Stream sound, bool loop)
        {
            if (sound == null) return null;
            try
            {
                var player = new SoundPlayer(sound);
                if (loop) player.PlayLooping();
                else player.Play();
                return player;
            }
            catch (Exception)
            {
                return null; // no sound device or not a wave stream
            }
        }

        private static void Stop(ref SoundPlayer player)
        {
            try { player?.Stop(); } catch (Exception) { }
            player = null;
        }
    }
}
