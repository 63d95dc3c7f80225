// Stand-in for the WordCloudGenerator package's namespace (not rebuilt here): GARNOVO101023 names it in a using
// and calls nothing from it, so it holds no member; the type below only makes the namespace exist.
namespace WordCloudGenerator
{
    internal static class Namespace { }
}
