// Stand-in for the engine's Touch: one finger on the screen during a frame, queued by the host.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
