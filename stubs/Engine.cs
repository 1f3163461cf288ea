// Stand-in for the Unity engine's player loop (part of the UnityEngine stand-in): the scene's objects,
// the life cycle as Unity orders it (Awake and OnEnable, Start before the first Update, FixedUpdate
// with 2D gravity each fixed step, Update, coroutines, then the tweens), copying of prefabs, and the
// host's side (Host) that the start and the tests drive: load a scene, step frames, touch the
// screen, click a button by name, drag a scroll list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Exception> errors = new List<Exception>();
        internal static bool loading;
        internal static int frame;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info;
            var key = (behaviour.GetType(), method);
            if (!methods.TryGetValue(key, out info))
                methods[key] = info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info == null) return;
            try { info.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        // As Unity does, an exception in a script is logged and the frame goes on.
        static void Fail(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static int Order(MonoBehaviour b)
        {
            var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(b.GetType(), typeof(DefaultExecutionOrder));
            return attribute == null ? 0 : attribute.order;
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).OrderBy(Order).ToList();
        }

        static bool Running(MonoBehaviour b) { return b.awoken && b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy; }

        /// <summary>Awake and OnEnable for the scripts of an object that is active in the scene, once loading is over.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading || !go.activeInHierarchy || !objects.Contains(go)) return;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(false).OrderBy(Order).ToList()) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                b.onEnableCalled = false;
                b.coroutines.Clear();
            }
        }

        internal static void Load(Action build)
        {
            loading = true;
            build();
            loading = false;
            foreach (MonoBehaviour b in Live()) Wake(b);
        }

        internal static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject { name = source.name, layer = source.layer, active = source.active };
            map[source] = copy;
            objects.Add(copy);
            foreach (Component c in source.components)
            {
                var clone = (Component)c.Clone();
                map[c] = clone;
                copy.Attach(clone);
                if (clone is MonoBehaviour b)
                {
                    b.awoken = b.started = b.onEnableCalled = false;
                    b.coroutines = new List<Coroutine>();
                }
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, map);
            return copy;
        }

        /// <summary>Points the copy's references to objects of the original into the copy.</summary>
        internal static void Remap(Object clone, Dictionary<Object, Object> map)
        {
            for (Type type = clone.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(clone);
                    Object target;
                    if (value is Object o && map.TryGetValue(o, out target)) field.SetValue(clone, target);
                    else if (value is IList list && field.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (object item in list) copy.Add(item is Object i && map.TryGetValue(i, out target) ? target : item);
                        field.SetValue(clone, copy);
                    }
                }
            }
        }

        /// <summary>Resumes a coroutine; false once it has ended.</summary>
        internal static bool Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Fail(e);
                return false;
            }
            c.frame = frame;
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }

        internal static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && Running(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }

            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Live()) if (b.started && Running(b)) Call(b, "FixedUpdate");
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                {
                    if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += Physics2D.gravity * Time.fixedDeltaTime;
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                }
            }

            foreach (MonoBehaviour b in live) if (b.started && Running(b)) Call(b, "Update");

            foreach (MonoBehaviour b in Live())
            {
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    if (Running(b) && b.coroutines.Contains(c) && c.frame < frame && Time.time >= c.resumeAt && !Advance(c))
                        b.coroutines.Remove(c);
                }
            }

            DG.Tweening.DOTween.Update(Time.deltaTime, dt);
        }
    }

    /// <summary>The host's side of the engine, for the start and the tests.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Exceptions the scripts threw; the engine logged them and went on.</summary>
        public static List<Exception> errors { get { return Engine.errors; } }

        /// <summary>Ends the scene and starts anew, with PlayerPrefs kept in the given file.</summary>
        public static void Reset(string playerPrefsFile)
        {
            foreach (GameObject go in Engine.objects) go.destroyed = true;
            Engine.objects.Clear();
            Engine.errors.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Input.touches.Clear();
            Time.timeScale = 1f;
            Time.time = 0f;
            PlayerPrefs.Reload(playerPrefsFile);
        }

        /// <summary>Builds a scene as Unity loads one: the scripts wake once all of it stands.</summary>
        public static void Load(Action build) { Engine.Load(build); }

        public static void Step() { Engine.Step(FrameTime); }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Wait(float seconds)
        {
            for (float t = 0f; t < seconds - 0.0001f; t += FrameTime) Step();
        }

        /// <summary>A finger on the world point for one frame.</summary>
        public static void Tap(Vector2 world)
        {
            Input.touches.Add(new Touch { phase = TouchPhase.Began, position = Camera.main.WorldToScreenPoint(world) });
            Step();
            Input.touches.Clear();
        }

        /// <summary>Clicks the active, interactable button of that name.</summary>
        public static bool Press(string name)
        {
            GameObject go = GameObject.Find(name);
            Button button = go == null ? null : go.GetComponent<Button>();
            if (button == null || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Drags the scroll list's content by the given offset and lets go.</summary>
        public static void Drag(ScrollRect scrollRect, Vector2 offset)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (IBeginDragHandler handler in scrollRect.gameObject.components.OfType<IBeginDragHandler>()) handler.OnBeginDrag(data);
            scrollRect.content.anchoredPosition += offset;
            Step();
            foreach (IEndDragHandler handler in scrollRect.gameObject.components.OfType<IEndDragHandler>()) handler.OnEndDrag(data);
        }
    }
}
