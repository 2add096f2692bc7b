// Stand-in for the engine's Texture: no art ships, so a texture is a blank placeholder.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
