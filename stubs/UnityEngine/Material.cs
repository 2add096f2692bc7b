// Stand-in for the engine's Material: no art ships, so a material is a blank placeholder.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
