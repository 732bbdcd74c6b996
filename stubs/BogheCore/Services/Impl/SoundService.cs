// Stand-in for the SIP client core (BogheCore), written for this project: sound playback with the framework's wave player.
using System;
using System.IO;
using System.Media;

namespace BogheCore.Services.Impl
{
    /// <summary>
    /// Plays sounds with the framework's wave player; the ringtone comes from RingToneSource (nothing plays without it).
    /// </summary>
    public class SoundService : ISoundService
    {
        private SoundPlayer _ringTone, _sample;

        /// <summary>
        /// Gives the ringtone as a wave stream.
        /// </summary>
        public Func<Stream> RingToneSource { get; set; }

        public virtual void PlayRingTone(bool loop)
        {
            StopRingTone();
            _ringTone = Play(RingToneSource?.Invoke(), loop);
        }

        public virtual void StopRingTone()
        {
            Stop(ref _ringTone);
        }

        public virtual void PlaySample(Stream sound)
        {
            StopSample();
            _sample = Play(sound, false);
        }

        public virtual void StopSample()
        {
            Stop(ref _sample);
        }

        private static SoundPlayer Play(Stream sound, bool loop)
        {
            if (sound == null)
            {
                return null;
            }
            try
            {
                var player = new SoundPlayer(sound);
                if (loop)
                {
                    player.PlayLooping();
                }
                else
                {
                    player.Play();
                }
                return player;
            }
            catch (Exception)
            {
                return null; // no sound device or not a wave stream
            }
        }

        private static void Stop(ref SoundPlayer player)
        {
            try
            {
                player?.Stop();
            }
            catch (Exception) { }
            player = null;
        }
    }
}
