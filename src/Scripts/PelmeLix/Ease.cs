namespace PelmeLix
{
    /// <summary>How the platform's own lerps (Utilities, the UI modes) run over their time.</summary>
    public enum Ease
    {
        Linear,
        In,
        Out,
        InOut,
        InNOutC2
    }
}
