namespace BrateVik.Mobile.SimpleAudioPlayer
{
    /// <summary>
    /// Plays one short sound, loaded once and played again on each call.
    /// </summary>
    public interface ISimpleAudioPlayer
    {
        double Volume { get; set; }

        bool Load(Stream audioStream);

        void Play();
    }

    public interface ISimpleAudioPlayerHost
    {
        ISimpleAudioPlayer SimpleAudioPlayer { get; }
    }
}
