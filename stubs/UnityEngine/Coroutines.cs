// Stand-in for the engine's yield instructions and coroutine handles: written from the game's calls.
// EngineHost runs them: WaitForSeconds counts scaled time, WaitForEndOfFrame resumes after LateUpdate,
// a Coroutine resumes its waiter when it has finished, an AsyncOperation when isDone.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine (also what a caller yields to wait for its end).
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Time, EndOfFrame, Child, Poll }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;          // set only when started by name
        internal Coroutine nestedIn;          // the coroutine that yielded this one's IEnumerator
        internal bool done;
        internal Wait wait;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine child;
        internal object poll;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
