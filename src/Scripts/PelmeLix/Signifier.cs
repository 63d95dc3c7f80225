namespace PelmeLix
{
    /// <summary>The gesture a UISignifiers shows: a drag from one point to another, or a tap.</summary>
    public enum Signifier
    {
        /// <summary>
        /// Drag needs a start and an end point; Tap uses one point.
        /// </summary>
        Drag,
        Tap
    }
}
