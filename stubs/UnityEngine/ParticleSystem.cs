// Stand-in for the engine's ParticleSystem: a particle effect (nothing is drawn here).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Nothing is drawn here, so playing the effect has nothing to show.
        public void Play()
        {
        }
    }
}
