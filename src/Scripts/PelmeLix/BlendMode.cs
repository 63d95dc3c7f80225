namespace PelmeLix
{
    /// <summary>The standard shader's rendering modes, as Utilities.ChangeRenderMode sets them on a material.</summary>
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }
}
