namespace PelmeLix
{
    /// <summary>The UI modes a simulation runs in.</summary>
    public enum SimulationType
    {
        /// <summary>
        /// Member order fixes the values 0, 1, 2; reordering changes serialized values.
        /// </summary>
        NonGuided,
        NonGuidedCompact,
        Guided
    }
}
