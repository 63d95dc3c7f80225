// Stand-in for the outside package whose namespace is InitScriptName, not rebuilt here: the project's files
// name its namespace but call none of its members, so it holds only what makes the name exist.
namespace InitScriptName
{
    internal static class Package { }
}
