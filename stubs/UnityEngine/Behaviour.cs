// Stand-in for the engine's Behaviour: the base of scripts and animations (nothing switches one off, so it holds nothing).
namespace UnityEngine
{
    public class Behaviour : Component
    {
    }
}
