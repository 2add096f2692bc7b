// Stand-in for the engine's WaitForEndOfFrame: resumes the coroutine at the end of the current frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
