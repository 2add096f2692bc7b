// Stand-in for the engine's YieldInstruction: what a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while a coroutine that yielded this must keep waiting.
        internal virtual bool Wait => false;
    }
}
