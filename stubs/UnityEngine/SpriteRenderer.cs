// Stand-in for the engine's SpriteRenderer: the sprite and tint a 2D object shows.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
