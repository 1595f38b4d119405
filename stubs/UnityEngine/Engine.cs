/*
 * Stand-in for the Unity engine's object model and frame loop; no engine can be had here.
 * Engine.Step runs one frame: Start once and then Update on the behaviours of active objects,
 * the tweens, the coroutines that are due, and last those that wait for the end of the frame.
 * An exception in any of them is printed and ends that call or coroutine; the frame goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frame;
        internal static double time;

        class Routine
        {
            public IEnumerator steps;
            public int frame;
        }

        /// <summary>Drops every object, coroutine and tween, for a fresh scene.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            frame = 0;
            time = 0;
        }

        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            MonoBehaviour[] live = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
            // Only Start and Update are ever called. Awake, OnEnable and the other messages Unity
            // sends never run in this stub.
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update");
            }
            DG.Tweening.DOTween.Step(deltaTime);
            Resume(r => r.steps.Current is WaitForSeconds wait
                ? time >= wait.until - 1e-4
                : !(r.steps.Current is WaitForEndOfFrame) && r.frame < frame);
            Resume(r => r.steps.Current is WaitForEndOfFrame);
            Input.Clear();
        }

        internal static void Run(IEnumerator steps)
        {
            Advance(new Routine { steps = steps });
        }

        static void Resume(Func<Routine, bool> due)
        {
            foreach (Routine routine in routines.Where(due).ToArray())
            {
                routines.Remove(routine);
                Advance(routine);
            }
        }

        static void Advance(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext()) return;
            }
            catch (Exception e)
            {
                Report(e);
                return;
            }
            if (routine.steps.Current is WaitForSeconds wait) wait.until = time + wait.seconds;
            routine.frame = frame;
            routines.Add(routine);
        }

        static void Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = behaviour.GetType().GetMethod(name,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>Takes an object out of the scene; other objects hold no engine resources here.</summary>
        public static void Destroy(Object obj)
        {
            // Removes only this object, and does so at once. Unity destroys a game object together
            // with its children, after the current Update loop, and also destroys components and
            // assets.
            if (obj is GameObject gameObject) Engine.objects.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                Add((Component)Activator.CreateInstance(type));
            }
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return Add(new T());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            // The routine is not tied to the behaviour: it keeps running after the object is
            // deactivated or destroyed, whereas Unity stops a behaviour's coroutines then. A
            // nested IEnumerator yield is treated as a one-frame wait, unlike Unity, which waits
            // for it to finish.
            Engine.Run(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        internal double until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// A place in 2D: the world position is the parent's world position plus the parent's world
    /// scale times the local one. Rotation turns the object only; it does not move its children.
    /// </summary>
    public class Transform : Component
    {
        /// <summary>
        /// Setting the parent keeps the local position, so the world position jumps. Unity's parent
        /// setter keeps the world position and adjusts the local one.
        /// </summary>
        public Transform parent { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.Euler(0, 0, 0);

        public Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 scale = parent.lossyScale;
                Vector3 offset = value - parent.position;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z);
            }
        }

        /// <summary>Turns the object about z so that its up axis points along the vector.</summary>
        public Vector3 up
        {
            set => rotation = Quaternion.Euler(0, 0, (float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI));
        }

        static Vector3 Scale(Vector3 scale, Vector3 v)
        {
            return new Vector3(scale.x * v.x, scale.y * v.y, v.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
