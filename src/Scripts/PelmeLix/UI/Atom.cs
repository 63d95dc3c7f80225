// The namespace of the platform's atomic UI parts, which Toggles.cs imports; none of its types is in this
// commit yet, so the namespace is only declared.
namespace PelmeLix.UI.Atom
{
}
