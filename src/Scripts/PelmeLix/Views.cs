namespace PelmeLix
{
    /// <summary>The sides the camera looks from (the view cube's buttons), and the placement's own perspective view.</summary>
    public enum Views
    {
        /// <summary>
        /// Listed first, so default(Views) and an unset field both give Perspective.
        /// </summary>
        Perspective,
        Top,
        Front,
        Left,
        Right
    }
}
