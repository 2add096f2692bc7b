// Stand-in for the engine's AnimationState: the playback of one clip of an Animation.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        public float time;
        public float speed = 1f;
        internal bool enabled;

        internal float length = 1f;

        public float normalizedTime { get => time / length; set => time = value * length; }
    }
}
