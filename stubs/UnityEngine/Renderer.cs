// Stand-in for the engine's Renderer: the material and draw order of a drawn object (nothing is drawn here).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial;
        public int sortingOrder;
    }
}
