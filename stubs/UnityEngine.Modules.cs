// Stand-in for the Unity engine's modules that the game calls: UI (Button, Image, Slider), Events
// (UnityEvent), AI (NavMeshAgent, walking in a straight line), SceneManagement (scene loading, carried out
// by Engine's frame loop) and the Post Processing package's ColorGrading volume. Only the called members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() => listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0) => listeners.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>
    /// What a pointer can use: Engine clicks or slides it only while it is interactable, its object is
    /// active in the hierarchy and no canvas above it is disabled.
    /// </summary>
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        private float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        /// <summary>
        /// Setting a new value raises onValueChanged.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks its transform in a straight line toward the destination each frame, by speed times the
    /// frame's scaled time. A disabled agent does not move and loses its path.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        private bool hasPath;
        private Vector3 target;

        public float speed { get; set; } = 3.5f;
        public float remainingDistance { get; private set; }

        /// <summary>
        /// A path is found at once when the destination is set, so none is ever pending.
        /// </summary>
        public bool pathPending => false;

        public Vector3 destination { get => target; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            remainingDistance = Vector3.Distance(transform.position, target);
            return true;
        }

        internal void Move()
        {
            hasPath &= enabled;
            if (!hasPath)
                return;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            remainingDistance = Vector3.Distance(transform.position, target);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// LoadScene takes effect when Engine's next frame begins: the old scene's objects are destroyed,
    /// sceneUnloaded is raised, then the builder registered under the new scene's name runs (none for
    /// scenes outside this project, which stay empty).
    /// </summary>
    public static class SceneManager
    {
        private static string pending;
        internal static Scene current;

        public static event UnityAction<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending(Dictionary<string, Action> builders)
        {
            if (pending == null)
                return;
            var old = current;
            current = new Scene { name = pending.Substring(pending.LastIndexOf('/') + 1) };
            pending = null;
            DestroyAll();
            if (old.name != null)
                sceneUnloaded?.Invoke(old);
            if (builders.TryGetValue(current.name, out var build))
                build();
        }

        internal static void DestroyAll()
        {
            foreach (var gameObject in GameObject.all.ToArray())
                Object.Destroy(gameObject);
        }

        internal static void Reset()
        {
            sceneUnloaded = null;
            pending = null;
            current = default;
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings { }

    public class FloatParameter
    {
        public float value;
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
    }

    public class PostProcessProfile
    {
        private readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var added = new T();
            settings.Add(added);
            return added;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
    }
}
