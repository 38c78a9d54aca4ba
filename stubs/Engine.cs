// Stand-in for the Unity player's own loop, the host's part of the engine: scenes registered by name,
// frames of 1/60 s, a key pressed for one frame, and a pointer that clicks buttons and drags sliders.
// Every call into game code runs under the loop's SynchronizationContext, so an exception thrown in an
// async void method comes out of the call that ran it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        private static readonly LoopContext context = new LoopContext();

        public static string SceneName => SceneManager.current.name;
        internal static int FrameCount { get; private set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>
        /// Loads the scene and runs its first frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Frame();
        }

        /// <summary>
        /// A new play session: the scene, waits, tweens, scene listeners and time scale start afresh.
        /// </summary>
        public static void Reset()
        {
            Run(SceneManager.DestroyAll);
            SceneManager.Reset();
            UniTask.Reset();
            Tween.running.Clear();
            Time.timeScale = 1;
        }

        public static void Step(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
                Frame();
        }

        public static void PressKey(KeyCode key)
        {
            pressedKeys.Add(key);
            Frame();
        }

        internal static bool IsPressed(KeyCode key) => pressedKeys.Contains(key);

        public static bool CanUse(Selectable selectable) => selectable.interactable && IsShown(selectable.gameObject);

        /// <summary>
        /// Active in the hierarchy, and no canvas on it or above it is disabled.
        /// </summary>
        public static bool IsShown(GameObject gameObject) =>
            gameObject.activeInHierarchy && Above(gameObject.transform).All(t => t.GetComponent<Canvas>()?.enabled != false);

        /// <summary>
        /// Clicks the named button if a pointer could, then runs a frame; false when it can't be clicked.
        /// </summary>
        public static bool Click(string name) => Use<Button>(name, button => button.onClick.Invoke());

        public static bool Slide(string name, float value) => Use<Slider>(name, slider => slider.value = value);

        private static bool Use<T>(string name, Action<T> use) where T : Selectable
        {
            var target = Object.FindObjectsOfType<T>().FirstOrDefault(s => s.name == name && CanUse(s));
            if (target == null)
                return false;
            Run(() => use(target));
            Frame();
            return true;
        }

        private static IEnumerable<Transform> Above(Transform transform)
        {
            for (; transform != null; transform = transform.parent)
                yield return transform;
        }

        /// <summary>
        /// The pending scene load, Awake, Start, Update, due waits, tweens, agents; then keys are released.
        /// </summary>
        private static void Frame() => Run(() =>
        {
            FrameCount++;
            try
            {
                SceneManager.LoadPending(builders);
                ForEachLive(b => !b.awoken, b => b.awoken = true, "Awake");
                ForEachLive(b => b.enabled && b.awoken && !b.started, b => b.started = true, "Start");
                ForEachLive(b => b.enabled && b.started, b => { }, "Update");
                UniTask.RunDue();
                Tween.StepAll(Time.deltaTime);
                foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>())
                    agent.Move();
            }
            finally
            {
                pressedKeys.Clear();
            }
        });

        private static void ForEachLive(Func<MonoBehaviour, bool> due, Action<MonoBehaviour> mark, string method)
        {
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy || !due(behaviour))
                    continue;
                mark(behaviour);
                Call(behaviour, method);
            }
        }

        /// <summary>
        /// Calls the named parameterless method, private or not, declared on the behaviour's own class or a base.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string name)
        {
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                action();
                context.RunPosted();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Runs what async void methods post to it, their exceptions among them, before the call returns.
        /// </summary>
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            internal void RunPosted()
            {
                while (posted.Count > 0)
                {
                    var (callback, state) = posted.Dequeue();
                    callback(state);
                }
            }
        }
    }
}
