// Stand-in for the BG Curve asset-store package (namespace BansheeGz.BGSpline.Curve), not rebuilt here: the
// project's files name its namespace but call none of its members, so it holds only what makes the name exist.
namespace BansheeGz.BGSpline.Curve
{
    internal static class Package { }
}
