// Stand-in for the engine's TextAsset: a text file the host hands to the scripts.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
