/*
 * Contracts for playback: the host exposes the service, which starts a playlist at an index and
 * offset, raises close and error events, and exposes the last position.
 */
using BrateVik.Mobile.AudioPlayer.Models;
using BrateVik.Mobile.Core.Handlers;

namespace BrateVik.Mobile.AudioPlayer
{
    public interface IAudioPlayerHost
    {
        IAudioPlayerService AudioPlayerService { get; }
    }

    public interface IAudioPlayerService
    {
        event EventHandler<Exception> OnError;

        event EventHandler<bool> OnClosed;

        LastPlayedAudioPostion LastPlayedItem { get; }

        void PlayAudio(IJsRequestHandler jsRequestHandler, IEnumerable<AudioItem> playlist, int audioIndex, int positionSec = 0);
    }
}
