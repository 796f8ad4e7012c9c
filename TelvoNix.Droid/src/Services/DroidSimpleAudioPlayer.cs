using System.IO;
using Android.Media;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.SimpleAudioPlayer;

namespace TelvoNix.Droid.Services
{
    /// <summary>
    /// One short sound with Android's media player: the loaded sound is kept in the app's cache
    /// and played from its start on each call.
    /// </summary>
    public class DroidSimpleAudioPlayer : ISimpleAudioPlayer
    {
        private MediaPlayer player;
        private double volume = 1;

        public double Volume
        {
            get => volume;
            set
            {
                volume = value;
                player?.SetVolume((float)value, (float)value);
            }
        }

        public bool Load(Stream audioStream)
        {
            var fileName = App.GetFilePath("sounds", Path.GetRandomFileName());
            using (var file = File.Create(fileName))
            {
                audioStream.CopyTo(file);
            }
            player?.Release();
            player = new MediaPlayer();
            player.SetDataSource(fileName);
            player.Prepare();
            Volume = volume;
            return true;
        }

        public void Play()
        {
            player?.SeekTo(0);
            player?.Start();
        }
    }
}
