// A plain stand-in of the Unity engine, not the engine itself: only the members that the game's
// scripts call, and a small driver (Engine) that plays the host's part: it loads a scene built in
// code and runs its frames. No physics, rendering or input is rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class Header : Attribute { public Header(string header) { } }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        internal Numerics.Vector3 N => new Numerics.Vector3(x, y, z);
        internal static Vector3 From(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public Vector3 normalized => N.Length() > 1E-05f ? From(Numerics.Vector3.Normalize(N)) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);
        public static Vector3 operator -(Vector3 a) => From(-a.N);
        public static Vector3 operator *(Vector3 a, float d) => From(a.N * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => From(Numerics.Vector3.Lerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));
        public static float Distance(Vector3 a, Vector3 b) => Numerics.Vector3.Distance(a.N, b.N);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal Numerics.Quaternion q;
        internal Quaternion(Numerics.Quaternion q) { this.q = q; }
        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);
        private const float Rad = MathF.PI / 180f;

        /// <summary>Turns about z, then x, then y, in degrees.</summary>
        public static Quaternion Euler(Vector3 e) => new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(e.y * Rad, e.x * Rad, e.z * Rad));

        public Vector3 eulerAngles
        {
            get
            {
                float x = MathF.Asin(Math.Clamp(2f * (q.W * q.X - q.Y * q.Z), -1f, 1f));
                float y = MathF.Atan2(2f * (q.W * q.Y + q.X * q.Z), 1f - 2f * (q.X * q.X + q.Y * q.Y));
                float z = MathF.Atan2(2f * (q.W * q.Z + q.X * q.Y), 1f - 2f * (q.X * q.X + q.Z * q.Z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        private static float Degrees(float radians) => (radians / Rad % 360f + 360f) % 360f;
        public static Quaternion Inverse(Quaternion a) => new Quaternion(Numerics.Quaternion.Inverse(a.q));
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(Numerics.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0f, 1f)));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => Vector3.From(Numerics.Vector3.Transform(v.N, a.q));
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color blue => new Color(0f, 0f, 1f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// NextDouble never returns 1, so this value stays below 1, while Unity's Random.value can
        /// return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Nothing is drawn here: the line is written out through Debug.Log, which the gizmo test
        /// reads back.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) => Debug.Log($"Gizmos.DrawLine {from} -> {to} {color}");
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept only in memory and are emptied by LoadScene, while Unity keeps
        /// PlayerPrefs on disk across launches.
        /// </summary>
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public class LocalUser
    {
        public bool authenticated;
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: local user signed in");
            callback(true);
        }
    }

    public static class Social
    {
        public static LocalUser localUser = new LocalUser();
        /// <summary>Each report as "id value", in the order made.</summary>
        public static readonly List<string> reports = new List<string>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Report(achievementID + " " + progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Report(board + " " + score, callback);

        private static void Report(string report, Action<bool> callback)
        {
            reports.Add(report);
            Debug.Log("Social: reported " + report);
            callback(true);
        }
    }

    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime { internal readonly float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are included, in creation order. Unity's default skips inactive ones
        /// and walks the hierarchy.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Engine.objects.Where(o => o.transform.IsChildOf(transform)).SelectMany(o => o.components.OfType<T>()).ToArray();
        /// <summary>
        /// Only the object's own flag is kept. A hidden parent does not hide its children here,
        /// while in Unity it stops their messages too.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// Any tag string is accepted here; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>Position and rotation without scale; a parent's are composed with the local ones.</summary>
    public class Transform : Component
    {
        /// <summary>
        /// Assigning parent here keeps the local position and rotation, whereas Unity's parent
        /// setter keeps the world ones.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles => localRotation.eulerAngles;
        public Vector3 up => rotation * Vector3.up;
        public bool IsChildOf(Transform other) => this == other || (parent != null && parent.IsChildOf(other));
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            var started = new Engine.Routine { owner = this, routine = routine };
            Engine.routines.Add(started);
            Engine.Step(started);
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    /// <summary>A body that physics would move: here it only gathers the forces in its velocity.</summary>
    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public Vector2 velocity;
        public Vector2 position => transform.position;
        public float rotation => transform.rotation.eulerAngles.z;

        public void AddForce(Vector2 force)
        {
            if (simulated)
            {
                // This works as for a mass of 1, and nothing moves the transform by this velocity,
                // unlike Unity's physics.
                velocity += force * Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// The position is ignored, so no torque comes of it, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) => AddForce(force);
    }

    public class Camera : Component { }
    public class SpriteRenderer : Component { }
    public class CanvasGroup : Component { public float alpha = 1f; }

    /// <summary>
    /// The host's part: loads a scene built in code and runs its frames, with the messages, fixed
    /// steps and coroutines in Unity's order.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public Func<bool> ready;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<string> logged = new HashSet<string>();
        private static double time, realTime, fixedTime;
        private static int frame;
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Starts afresh, as a new launch, builds the scene, then wakes and starts it.</summary>
        public static T LoadScene<T>(Func<T> build)
        {
            objects.Clear();
            components.Clear();
            routines.Clear();
            logged.Clear();
            PlayerPrefs.ints.Clear();
            Social.reports.Clear();
            Social.localUser = new LocalUser();
            time = realTime = fixedTime = 0;
            frame = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            T scene = build();
            // Awake comes after the whole build, not inside AddComponent as in Unity. Objects
            // inactive at load never get Awake or Start here, while Unity sends them on first
            // activation.
            Send("Awake");
            Send("Start");
            return scene;
        }

        /// <summary>Runs one frame that lasts the given real seconds.</summary>
        public static void Frame(float seconds)
        {
            frame++;
            realTime += seconds;
            float deltaTime = seconds * Time.timeScale;
            time += deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (fixedTime + Time.fixedDeltaTime <= time + 1E-06)
            {
                fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate");
            }
            Time.deltaTime = deltaTime;
            Send("Update");
            foreach (var routine in routines.ToList())
            {
                if (routine.ready())
                {
                    Step(routine);
                }
            }
            Send("LateUpdate");
        }

        private static void Send(string message)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                var method = behaviour.gameObject.activeSelf ? behaviour.GetType().GetMethod(message, Flags, Type.EmptyTypes) : null;
                if (method != null)
                {
                    Guard(() => method.Invoke(behaviour, null));
                }
            }
        }

        /// <summary>Runs a coroutine to its next yield, unless it was stopped, and sets when it goes on.</summary>
        internal static void Step(Routine routine)
        {
            if (!routines.Contains(routine))
            {
                return;
            }
            if (Guard(() => routine.routine.MoveNext()) is true && routines.Contains(routine))
            {
                object current = routine.routine.Current;
                double since = time, realSince = realTime;
                int frameSince = frame;
                routine.ready = current is WaitForSeconds wait ? () => time >= since + wait.seconds - 1E-06
                    : current is WaitForSecondsRealtime realWait ? () => realTime >= realSince + realWait.seconds - 1E-06
                    : () => frame > frameSince;
            }
            else
            {
                routines.Remove(routine);
            }
        }

        /// <summary>As Unity's player does, an exception is logged once as one line and the frame goes on.</summary>
        private static object Guard(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                e = e.InnerException ?? e;
                string line = $"{e.GetType().Name}: {e.Message} at {e.TargetSite?.DeclaringType?.Name}.{e.TargetSite?.Name}";
                if (logged.Add(line))
                {
                    Debug.Log(line);
                }
                return null;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = string.Empty; }
}
