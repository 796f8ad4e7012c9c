/*
 * An item id paired with a playback position in whole seconds.
 */
namespace BrateVik.Mobile.AudioPlayer.Models
{
    public class LastPlayedAudioPostion
    {
        public string Id;
        public int TimeSec;
    }
}
