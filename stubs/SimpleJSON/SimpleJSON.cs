// Stand-in for the SimpleJSON library: EvveRoConference/Contact.cs imports its namespace and calls nothing in it.
namespace SimpleJSON
{
    internal static class NamespaceAnchor { }
}
