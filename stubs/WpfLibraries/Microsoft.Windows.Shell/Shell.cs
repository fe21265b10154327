// STAND-IN for Microsoft.Windows.Shell (WPF Shell Integration Library), which no package registry
// serves: the project only imports its namespace, so the stand-in declares the namespace alone.
namespace Microsoft.Windows.Shell
{
    /// <summary>Marks the namespace; the project uses none of the library's types.</summary>
    internal static class NamespaceMarker
    {
    }
}
