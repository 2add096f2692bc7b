// Stand-in for the engine's BoxCollider2D: a 2D collision box (no physics runs here).
namespace UnityEngine
{
    public sealed class BoxCollider2D : Behaviour
    {
    }
}
