// Stand-in for the engine's AndroidJavaClass: a Java class whose static methods AndroidJavaObject answers.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
