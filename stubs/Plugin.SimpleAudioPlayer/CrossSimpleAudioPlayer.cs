// Stand-in for the Xam.Plugin.SimpleAudioPlayer package (not served here): Load reads the sound,
// Play plays nothing (there is no audio output here).
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayerImplementation();
    }

    public interface ISimpleAudioPlayer
    {
        /// <summary>
        /// Reads the sound from <paramref name="audioStream"/>; false when there is none.
        /// </summary>
        bool Load(Stream audioStream);

        void Play();
    }

    internal sealed class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        private byte[] sound;

        public bool Load(Stream audioStream)
        {
            sound = null;
            if (audioStream == null)
                return false;

            using (var copy = new MemoryStream())
            {
                audioStream.CopyTo(copy);
                sound = copy.ToArray();
            }
            return sound.Length > 0;
        }

        public void Play()
        {
        }
    }
}
