// Stand-in for the engine's Random: Range over ints (max excluded).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random r = new System.Random();

        public static int Range(int min, int max) => max > min ? r.Next(min, max) : min;
    }
}
