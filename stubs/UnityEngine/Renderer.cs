// Stand-in for the engine's Renderer: the material and draw order of a drawn object (nothing is drawn here);
// each starts with a default material, as the engine's do.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        public int sortingOrder;
    }
}
