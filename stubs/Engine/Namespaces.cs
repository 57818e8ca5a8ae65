// Stand-in for three outside libraries the game's scripts import (`using`) but never use: MiniJSON,
// Proto and Utils. An empty namespace leaves nothing in the assembly for another project's `using`
// to find, so each holds one internal placeholder type that nothing uses.
namespace MiniJSON
{
    internal static class Placeholder
    {
    }
}

namespace Proto
{
    internal static class Placeholder
    {
    }
}

namespace Utils
{
    internal static class Placeholder
    {
    }
}
