// Stand-in for the Unity engine, which these machines don't have: the frame loop, coroutines,
// time, input and screen, run one frame at a time as the host asks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host calls to run the game: one frame at a time, with its own time step.
    /// </summary>
    public static class Host
    {
        class Routine
        {
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public float ResumeAt;
            public bool EndOfFrame;
            public int LastFrame;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frame;

        /// <summary>
        /// Forgets the scene, so that a new one can be built; PlayerPrefs stay.
        /// </summary>
        public static void Reset()
        {
            behaviours.Clear();
            routines.Clear();
            Camera.main = null;
            Time.time = 0;
            Input.touches = new Touch[0];
            Input.EndFrame();
        }

        /// <summary>
        /// Awake and Start where due, Update, coroutines, OnPostRender of the camera's object,
        /// then the end-of-frame waits; key and button changes last one frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            GL.Quads.Clear();

            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in all.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                behaviour.awoken = true;
                call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in all.Where(b => b.awoken && !b.started && isRunning(b)))
            {
                behaviour.started = true;
                call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in all.Where(b => b.started && isRunning(b)))
            {
                call(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.EndOfFrame && routine.LastFrame != frame && Time.time >= routine.ResumeAt)
                {
                    advance(routine);
                }
            }
            foreach (MonoBehaviour behaviour in all.Where(b => Camera.main != null && b.gameObject == Camera.main.gameObject && isRunning(b)))
            {
                call(behaviour, "OnPostRender");
            }
            foreach (Routine routine in routines.ToArray().Where(r => r.EndOfFrame))
            {
                advance(routine);
            }
            Input.EndFrame();
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static void StartCoroutine(IEnumerator enumerator)
        {
            Routine routine = new Routine();
            routine.Stack.Push(enumerator);
            routines.Add(routine);
            advance(routine);
        }

        static bool isRunning(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static void call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info != null)
            {
                info.Invoke(behaviour, null);
            }
        }

        /// <summary>
        /// Runs the routine to its next wait: a nested IEnumerator runs first, WaitForSeconds
        /// resumes once that time has passed, WaitForEndOfFrame at the end of the frame, anything
        /// else on the next frame.
        /// </summary>
        static void advance(Routine routine)
        {
            routine.LastFrame = frame;
            routine.EndOfFrame = false;
            while (routine.Stack.Count > 0)
            {
                IEnumerator top = routine.Stack.Peek();
                if (!top.MoveNext())
                {
                    routine.Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    routine.Stack.Push(nested);
                    continue;
                }
                if (top.Current is WaitForSeconds wait)
                {
                    routine.ResumeAt = Time.time + wait.seconds;
                }
                routine.EndOfFrame = top.Current is WaitForEndOfFrame;
                return;
            }
            routines.Remove(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1.0f;
    }

    public enum KeyCode
    {
        A = 97,
        S = 115
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>
    /// Set by the host: touches held, the mouse position, and keys and mouse buttons that go down
    /// or up in the next frame.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly HashSet<int> buttonsUp = new HashSet<int>();

        public static Touch[] touches { get; set; } = new Touch[0];
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonsDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonsUp.Contains(button);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            (down ? keysDown : keysUp).Add(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            (down ? buttonsDown : buttonsUp).Add(button);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }
}
