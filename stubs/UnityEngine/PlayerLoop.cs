// Stand-in for Unity, written for these scripts: the player loop, game time, coroutines and
// delayed Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Internal here, so scripts cannot read Time.time or Time.frameCount, which Unity exposes
        /// as public read-only properties.
        /// </summary>
        internal static float time;
        internal static int frameCount;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeTime;
        internal int resumeFrame;
        internal bool done;
    }

    /// <summary>Runs the scene one frame of 1/60 s at a time: Start, the fixed steps with physics,
    /// Update, coroutines and delayed Destroys.</summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// Each frame lasts exactly this long in this stub, so deltaTime is fixed, while Unity
        /// measures real frame time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private static float fixedTimeBank;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();

        public static void RunFrame()
        {
            Application.isPlaying = true;
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;

            foreach (Behaviour b in Behaviours())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }

            fixedTimeBank += Time.deltaTime;
            while (fixedTimeBank >= Time.fixedDeltaTime)
            {
                fixedTimeBank -= Time.fixedDeltaTime;
                SendToAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Resume(c => c.waitingFor is WaitForFixedUpdate);
            }

            Time.time += Time.deltaTime;
            SendToAll("Update");
            Resume(c => !(c.waitingFor is WaitForFixedUpdate) && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime);

            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                d.obj.DestroyNow();
            }
        }

        /// <summary>Destroys every object and sets time, input and physics back, for a fresh
        /// scene.</summary>
        public static void Reset()
        {
            foreach (GameObject o in Scene.objects.ToList()) o.DestroyNow();
            coroutines.Clear();
            destroys.Clear();
            fixedTimeBank = 0f;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Physics.Clear();
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        private static List<Behaviour> Behaviours() =>
            Scene.objects.ToList().SelectMany(o => o.components.OfType<Behaviour>()).ToList();

        private static void SendToAll(string message)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled) Messages.Send(b, message);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == owner);

        private static void Resume(System.Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c)) continue;
                // A coroutine ends with its object, as it does when the object is deactivated.
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (c.waitingFor is Coroutine inner && !inner.done) continue;
                if (due(c)) Step(c);
            }
        }

        private static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = current;
                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
    }
}
