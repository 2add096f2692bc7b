// Stand-in for the engine's AsyncOperation: a background job (scene load, unload) a coroutine can wait on.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        internal override bool Wait => !isDone;
    }
}
