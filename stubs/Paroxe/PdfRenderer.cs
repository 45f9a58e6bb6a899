// Stand-in for the Paroxe PDF renderer package: Scene.cs imports its namespace and calls nothing in it.
namespace Paroxe.PdfRenderer
{
    internal static class NamespaceAnchor { }
}
