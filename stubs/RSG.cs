// Stand-in for the RSG library: GameClient's `using RSG;` names it, but nothing in it is called.
namespace RSG
{
    // A namespace with no type is not written into the library, and `using RSG;` in the game's code would not find it.
    internal static class NamespaceMarker
    {
    }
}
