// Stand-in for the engine's Vector2: a 2D point or direction (touch positions).
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
    }
}
