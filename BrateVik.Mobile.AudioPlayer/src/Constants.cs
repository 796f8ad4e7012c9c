/*
 * Shared string names and keys: five constants hold their own name as their value, and
 * PLAYBACK_STORAGE_KEY holds "playback".
 */
namespace BrateVik.Mobile.AudioPlayer
{
    public class Constants
    {
        public const string CURRENT_AUDIO_LIST_INDEX = "CURRENT_AUDIO_LIST_INDEX";
        public const string AUDIO_LIST = "AUDIO_LIST";
        public const string CURRENT_AUDIO_POSITION = "CURRENT_AUDIO_POSITION";

        public const string CURRENT_PLAYBACK_MESSENGER = "CURRENT_PLAYBACK_MESSENGER";

        public const string PLAYBACK_STORAGE_KEY = "playback";

        public const string COMPLETION_MESSENGER = "COMPLETION_MESSENGER";
    }
}
