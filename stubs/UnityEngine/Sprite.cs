// Stand-in for the engine's Sprite: no art ships, so a sprite is a blank placeholder.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
