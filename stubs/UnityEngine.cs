// Stand-in for the Unity engine (UnityEngine): a plain engine with no renderer, only the members the
// game's scripts call. Objects, components and the transform tree hold their values; the frames,
// life cycle, coroutines, 2D gravity and point raycasts are run by Engine and driven through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject made by its constructor or by Instantiate joins Engine.objects, the list
    /// that Find, FindObjectsOfType and the frame loop scan, keeping only objects active in the
    /// hierarchy; Destroy takes a whole subtree out of it at once. AddComponent and SetActive(true)
    /// hand the object to Engine.Activate, which wakes its scripts unless a scene is still loading.
    /// Instantiate copies a subtree through Engine.Copy, points its references into the copy with
    /// Engine.Remap, and then wakes it.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool isDestroyed { get { return destroyed; } }
        internal Object Clone() { return (Object)MemberwiseClone(); }

        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.isDestroyed, bNull = ReferenceEquals(b, null) || b.isDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Copies the object with its children and components; references inside the copy point into the copy.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Copy(original, map);
            foreach (Object clone in map.Values.ToList()) Engine.Remap(clone, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            Engine.Activate(copy);
            return copy;
        }

        /// <summary>
        /// The object and its children go at once here, where Unity waits until the end of the
        /// frame; no OnDisable or OnDestroy is called.
        /// </summary>
        public static void Destroy(GameObject go)
        {
            go.SetActive(false);
            go.transform.SetParent(null, true);
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.destroyed = true;
                Engine.objects.Remove(t.gameObject);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
        }

        internal GameObject() { }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) { components.Remove(transform); transform = t; components.Insert(0, t); }
            else components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rect = new RectTransform { localPosition = transform.localPosition, localScale = transform.localScale };
                    Transform parent = transform.parent;
                    foreach (Transform child in transform.children.ToList()) child.SetParent(rect, false);
                    transform.SetParent(null, false);
                    Attach(rect);
                    rect.SetParent(parent, false);
                }
                else if (GetComponent(r.type) == null) AddComponent(r.type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Activate(this);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            if (includeInactive || activeInHierarchy) all.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) all.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return all.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            // The argument is compared as a whole name only, where Unity also reads a path with
            // slashes.
            return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool isDestroyed { get { return gameObject.destroyed; } }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            // Only WaitForSeconds is waited on; any other yielded value, a nested coroutine
            // included, resumes the routine on the next frame, where Unity waits for that
            // coroutine to end.
            if (Engine.Advance(c)) coroutines.Add(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        public Vector3 position
        {
            // The parents' rotation and scale are ignored, unlike Unity: a child's world position
            // is only the sum of the local positions up the tree.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// Only the x axis is kept, as one float, where Unity gives a Vector3.
        /// </summary>
        internal float lossyScale { get { return localScale.x * (parent == null ? 1f : parent.lossyScale); } }
        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// With worldPositionStays only the position is kept; Unity also keeps the world rotation
        /// and scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size, where Unity reports the real screen.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>Integer values kept in a file, so that they last from one run to the next.</summary>
    public static class PlayerPrefs
    {
        internal static string path = "playerprefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(path))
                        foreach (string[] pair in File.ReadAllLines(path).Select(l => l.Split('=')).Where(p => p.Length == 2))
                            values[pair[0]] = int.Parse(pair[1]);
                }
                return values;
            }
        }

        internal static void Reload(string file) { path = file; values = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // The file is rewritten on each SetInt, where Unity writes on Save or on quitting.
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) { generator = new System.Random(seed); }
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get; internal set; }
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum TouchPhase { Began, Moved, Stationary }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// The first enabled camera is taken, where Unity takes the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        float Width { get { return orthographicSize * 2f * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x / Screen.width - 0.5f) * Width, p.y + (screen.y / Screen.height - 0.5f) * orthographicSize * 2f, p.z + screen.z);
        }

        internal Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(((world.x - p.x) / Width + 0.5f) * Screen.width, ((world.y - p.y) / (orthographicSize * 2f) + 0.5f) * Screen.height, 0f);
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>With a zero direction: the first enabled circle that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (CircleCollider2D c in Object.FindObjectsOfType<CircleCollider2D>())
            {
                // The direction is ignored and only circles are tested, so this stub finds what
                // holds the origin point, where Unity casts along the direction.
                if (c.enabled && (origin - (Vector2)c.transform.position).magnitude <= c.radius * Mathf.Abs(c.transform.lossyScale))
                    return new RaycastHit2D { collider = c };
            }
            return new RaycastHit2D();
        }
    }

    public class Sprite : Object { }
    public class Gradient { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
        public Gradient colorGradient;
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public MainModule main { get { return new MainModule(); } }
        public void Play() { }
        public void Stop() { }
        public void Clear(bool withChildren = true) { }

        /// <summary>Nothing draws particles, so the settings are taken and not kept.</summary>
        public struct MainModule
        {
            public Color startColor { set { } }
            public float startSize { set { } }
            public float startSpeed { set { } }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    /// <summary>A device stand-in: it says what it plays.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("[audio] " + clip.name + " at pitch " + pitch.ToString("0.00")); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}
