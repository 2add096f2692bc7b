// Stand-in for the engine's Coroutine: a running routine of a MonoBehaviour, stepped once per frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal bool done;
        object wait;
        int frame;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.routine = routine;
            this.owner = owner;
        }

        internal override bool Wait => !done;
        internal bool EndOfFrame => wait is WaitForEndOfFrame;

        // Only WaitForEndOfFrame and a nested coroutine resume in the frame they were yielded in;
        // anything else waits for a later frame.
        internal bool Ready => (frame < Time.frameCount || wait is WaitForEndOfFrame || wait is Coroutine) && !(wait is YieldInstruction y && y.Wait);

        // Runs to the next yield; a yielded IEnumerator starts as a nested coroutine to wait on.
        internal void Step()
        {
            try
            {
                if (routine.MoveNext())
                {
                    wait = routine.Current;
                    frame = Time.frameCount;
                    if (wait is IEnumerator e)
                    {
                        wait = owner.StartCoroutine(e);
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            End();
        }

        internal void End()
        {
            done = true;
            EngineHost.running.Remove(this);
        }
    }
}
