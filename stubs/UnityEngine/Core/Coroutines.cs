// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke timers.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
    }

    internal static class Scheduler
    {
        internal class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, method = method };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (var co in running)
                if (match(co)) co.done = true;
        }

        // Runs the coroutine until it waits for something (or ends).
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner == null) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(top is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds: return Time.time >= co.waitUntil && Time.frameCount > co.waitFrame;
                default: return Time.frameCount > co.waitFrame;
            }
        }

        // Resumes the coroutines whose wait is over, and fires due Invoke timers.
        internal static void Resume()
        {
            foreach (var co in running.ToArray())
                if (!co.done && Ready(co)) Advance(co);
            running.RemoveAll(c => c.done);
            foreach (var t in invokes.ToArray())
            {
                if (t.owner == null) { invokes.Remove(t); continue; }
                if (Time.time < t.due || !invokes.Contains(t)) continue;
                invokes.Remove(t);
                if (t.owner.gameObject.activeInHierarchy) Messages.Call(t.owner, t.method, null, false);
            }
        }

        internal static void Clear()
        {
            running.Clear();
            invokes.Clear();
        }
    }
}
