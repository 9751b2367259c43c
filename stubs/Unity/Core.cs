// Stand-in for the Unity engine: objects, components, the lifecycle, coroutines and the frame loop.
// Only what the scripts in src/ use, plus Time.Frame and Input.Press, the host's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// In this stub, destruction is immediate and only GameObjects are handled; a component
        /// passed in is left alone. Unity defers destruction to the end of the current frame and
        /// removes a component that is passed.
        /// </summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.DestroyNow();
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        public static GameObject Instantiate(GameObject original, Transform parent) => Spawn(original.Copy(parent, original.name + "(Clone)"));

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = original.Copy(null, original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return Spawn(clone);
        }

        static GameObject Spawn(GameObject clone)
        {
            if (clone.activeInHierarchy) clone.Propagate(true);
            return clone;
        }

        // The live objects active in the hierarchy, with their components.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Transform.roots.ToArray().SelectMany(Tree).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();

        static IEnumerable<GameObject> Tree(Transform t) => t.children.ToArray().SelectMany(Tree).Prepend(t.gameObject);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Transform.roots.Add(transform);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public static GameObject Find(string name) => FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                behaviour.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        internal void Propagate(bool on)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                if (on) behaviour.Enable(); else behaviour.Disable();
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) child.gameObject.Propagate(on);
        }

        // Calls the named method, public or not, on every script of the object.
        public void SendMessage(string methodName, object value)
        {
            // A method that no script defines is skipped silently here, whereas Unity's
            // SendMessage reports an error by default when nothing receives it.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                behaviour.Call(methodName, value);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray())
            {
                if (wasActive) behaviour.Disable();
                behaviour.Call("OnDestroy");
            }
            foreach (Component component in components) component.destroyed = true;
            destroyed = true;
            transform.parent = null;
            Transform.roots.Remove(transform);
        }

        // A clone with its children and components; its scripts wake when it is spawned.
        internal GameObject Copy(Transform parent, string cloneName)
        {
            var clone = new GameObject(cloneName, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = tag,
                activeSelf = activeSelf,
            };
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.rotation = transform.rotation;
            foreach (Component component in components.Where(c => c != transform))
                clone.components.Add(component.CopyFor(clone));
            foreach (Transform child in transform)
                child.gameObject.Copy(clone.transform, child.gameObject.name);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal Component CopyFor(GameObject owner)
        {
            // The clone shares every field value with the original, including references into the
            // copied hierarchy. Unity's Instantiate copies only serialized fields and points
            // references inside the hierarchy at the new copies.
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.Fresh();
            return copy;
        }

        internal virtual void Fresh() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion rotation;

        // Setting the parent keeps the local position.
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position instead, so here an object moves when
            // its new parent is not at the origin.
            set
            {
                (parentTransform?.children ?? roots).Remove(this);
                parentTransform = value;
                (value?.children ?? roots).Add(this);
            }
        }

        public Vector3 position
        {
            // Only parent positions add up here. Parent rotation and scale, which Unity applies,
            // are ignored.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        // A copy, so that children can be destroyed while they are enumerated.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform { }

    public class Collider2D : Component { }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal bool awoken, started;
        List<Coroutine> routines = new List<Coroutine>();

        bool Running => !destroyed && gameObject.activeInHierarchy;

        internal override void Fresh()
        {
            awoken = started = false;
            routines = new List<Coroutine>();
        }

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                live.Add(this);
                Call("Awake");
            }
            if (!destroyed) Call("OnEnable");
        }

        internal void Disable()
        {
            Call("OnDisable");
            routines.Clear();
        }

        // Engine messages are private methods of the scripts, so they are found by reflection.
        internal void Call(string method, params object[] args)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An exception from a script propagates out of the frame loop to the caller, skipping
            // the remaining scripts. Unity logs it and carries on with the next script.
            info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : args, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine();
            coroutine.stack.Push(routine);
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routines.Remove(routine);

        // Runs the routine to its next wait; a yielded IEnumerator runs nested until it ends.
        void Step(Coroutine coroutine)
        {
            coroutine.frame = Time.frameCount;
            coroutine.wait = 0f;
            while (coroutine.stack.Count > 0 && routines.Contains(coroutine))
            {
                IEnumerator top = coroutine.stack.Peek();
                if (!top.MoveNext())
                {
                    coroutine.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case WaitForSeconds delay:
                        coroutine.wait = delay.seconds;
                        coroutine.realtime = false;
                        return;
                    case WaitForSecondsRealtime delay:
                        coroutine.wait = delay.seconds;
                        coroutine.realtime = true;
                        return;
                    // A yielded Coroutine or AsyncOperation also lands here and resumes on the
                    // next frame, whereas Unity waits until that routine or operation has
                    // finished.
                    default:
                        return; // null or a finished web request: the next frame
                }
            }
            routines.Remove(coroutine);
        }

        // Start for new scripts, then Update, then the coroutines that are due.
        internal static void RunFrame()
        {
            MonoBehaviour[] all = live.ToArray();
            foreach (MonoBehaviour behaviour in all)
                if (behaviour.Running && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            foreach (MonoBehaviour behaviour in all)
                if (behaviour.Running && behaviour.started) behaviour.Call("Update");
            foreach (MonoBehaviour behaviour in all)
                foreach (Coroutine coroutine in behaviour.routines.ToArray())
                {
                    if (!behaviour.Running || !behaviour.routines.Contains(coroutine) || coroutine.frame == Time.frameCount)
                        continue;
                    coroutine.wait -= coroutine.realtime ? Time.unscaledDeltaTime : Time.deltaTime;
                    if (coroutine.wait <= 0f) behaviour.Step(coroutine);
                }
            live.RemoveAll(b => b.destroyed);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wait;
        internal bool realtime;
        internal int frame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction { }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        // Host: runs one frame that lasts the given real seconds.
        public static void Frame(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            MonoBehaviour.RunFrame();
            Input.EndFrame();
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        // Host: the key goes down in the next frame.
        public static void Press(KeyCode key) => pressed.Add(key);

        internal static void EndFrame() => pressed.Clear();
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static event Action quitting;

        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Camera : MonoBehaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        // An orthographic camera of size 5 at the centre of the screen.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / 10f;
            Vector3 offset = position - transform.position;
            return new Vector3(Screen.width / 2f + offset.x * pixelsPerUnit, Screen.height / 2f + offset.y * pixelsPerUnit, offset.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Destroys the scene's objects but those kept with DontDestroyOnLoad; the host builds the
        // new scene's objects when sceneLoaded is raised.
        public static void LoadScene(string sceneName)
        {
            // The load completes inside this call, destroying the old objects and raising
            // sceneLoaded before returning. Unity's LoadScene completes the load on the next
            // frame.
            foreach (Transform root in Transform.roots.ToArray())
                if (!root.gameObject.kept) root.gameObject.DestroyNow();
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
