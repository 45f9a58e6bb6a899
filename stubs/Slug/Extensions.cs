// Stand-in for the Slug threading library's extension namespace, which the scene loading tasks
// import but whose members they do not call.
namespace Slug.Extensions
{
    internal static class NamespaceAnchor { }
}
