namespace PelmeLix
{
    /// <summary>What AudioManager.OnAudioFinish tells its listeners when an audio finishes.</summary>
    public class AudioResponse
    {
    }
}
