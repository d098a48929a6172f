// Stand-in for Unity's engine, written from the calls that the project makes, with its own player loop, Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class Header : Attribute { public Header(string header) { } }

    public class Object
    {
        public string name;
        internal bool destroyed;
        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is GameObject gameObject) gameObject.components.ForEach(component => component.destroyed = true);
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add(routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 position => parent ? parent.position + parent.rotation * localPosition : localPosition;
        public Vector3 right => rotation * Vector3.right;

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? new Quaternion(N.Quaternion.Inverse(parent.rotation.q) * value.q) : value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        // Turns Vector3.up onto the value by the shortest arc.
        public Vector3 up
        {
            get => rotation * Vector3.up;
            set
            {
                Vector3 u = value.normalized;
                rotation = new Quaternion(u.y < -0.9999f ? new N.Quaternion(1, 0, 0, 0) : N.Quaternion.Normalize(new N.Quaternion(u.z, 0, -u.x, 1 + u.y)));
            }
        }

        // Looks along the value with Vector3.up above.
        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set
            {
                Vector3 f = value.normalized;
                rotation = Quaternion.Euler(-MathF.Asin(f.y) * Mathf.Rad2Deg, MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
            }
        }

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    public class Mesh
    {
        public Vector3[] vertices;
        public int[] triangles;
    }

    public class MeshFilter : Component { public Mesh mesh; }
    public class Collider : Component { }
    public class MeshCollider : Collider { public Mesh sharedMesh; }
    public class Rigidbody : Component { public Vector3 velocity; }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public int triangleIndex;
        public Collider collider;
    }

    public static class Physics
    {
        static IEnumerable<(MeshCollider collider, int index, Vector3 a, Vector3 b, Vector3 c)> Triangles(int layerMask)
        {
            foreach (MeshCollider collider in Engine.components.OfType<MeshCollider>().Where(c => c && c.sharedMesh != null && (layerMask >> c.gameObject.layer & 1) != 0))
            {
                Transform t = collider.transform;
                Mesh mesh = collider.sharedMesh;
                Vector3 World(int i) => t.position + t.rotation * mesh.vertices[mesh.triangles[i]];
                for (int i = 0; i < mesh.triangles.Length; i += 3)
                    yield return (collider, i / 3, World(i), World(i + 1), World(i + 2));
            }
        }

        static bool Inside(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 normal) =>
            Vector3.Dot(Vector3.Cross(b - a, p - a), normal) >= 0 && Vector3.Dot(Vector3.Cross(c - b, p - b), normal) >= 0 && Vector3.Dot(Vector3.Cross(a - c, p - c), normal) >= 0;

        static float Segment(Vector3 p, Vector3 a, Vector3 b) => Vector3.Distance(p, Vector3.Lerp(a, b, Vector3.Dot(p - a, b - a) / Vector3.Dot(b - a, b - a)));

        static float Distance(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 normal = Vector3.Cross(b - a, c - a).normalized, onPlane = p - Vector3.Dot(p - a, normal) * normal;
            return Inside(onPlane, a, b, c, normal) ? Vector3.Distance(p, onPlane) : Math.Min(Segment(p, a, b), Math.Min(Segment(p, b, c), Segment(p, c, a)));
        }

        // Hits front faces only: those whose normal, Cross(b - a, c - a), points against the ray.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            direction = direction.normalized;
            foreach (var (collider, index, a, b, c) in Triangles(layerMask))
            {
                Vector3 normal = Vector3.Cross(b - a, c - a);
                float facing = Vector3.Dot(direction, normal), distance = Vector3.Dot(a - origin, normal) / facing;
                Vector3 point = origin + direction * distance;
                if (facing < 0 && distance >= 0 && distance <= hitInfo.distance && Inside(point, a, b, c, normal))
                    hitInfo = new RaycastHit { point = point, normal = normal.normalized, distance = distance, triangleIndex = index, collider = collider };
            }
            return hitInfo.collider;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Triangles(layerMask).Where(t => Distance(position, t.a, t.b, t.c) <= radius).Select(t => (Collider)t.collider).Distinct().ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;
    }

    public static class Time
    {
        public const float deltaTime = 1f / 60;
        public static float time;
    }

    public static class Input
    {
        public static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !last.Contains(name);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    }

    public static class Debug
    {
        public static List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) => lines.Add((start, end, color));
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) => DrawLine(start, start + direction, color);
    }

    public static class Engine
    {
        public static List<Component> components = new List<Component>();
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();
        static HashSet<Component> started = new HashSet<Component>();

        internal static void Call(Component component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);

        // A body that would reach ground stops 0.05 before it, with its velocity zeroed.
        public static void Frame()
        {
            Debug.lines.Clear();
            List<MonoBehaviour> live = components.OfType<MonoBehaviour>().Where(behaviour => behaviour).ToList();
            foreach (MonoBehaviour behaviour in live)
                if (started.Add(behaviour)) Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in live)
                if (behaviour) Call(behaviour, "Update");
            coroutines.RemoveAll(routine => !routine.MoveNext());
            foreach (Rigidbody body in components.OfType<Rigidbody>().Where(body => body))
            {
                Vector3 step = body.velocity * Time.deltaTime, direction = step.normalized;
                if (Physics.Raycast(body.transform.position - direction * 0.5f, direction, out RaycastHit hit, step.magnitude + 0.55f, -1))
                {
                    // A body at rest sleeps.
                    if (Vector3.Distance(body.transform.position, hit.point - direction * 0.05f) > 1e-4f) body.transform.localPosition = hit.point - direction * 0.05f;
                    body.velocity = Vector3.zero;
                }
                else body.transform.localPosition += step;
            }
            Input.last = new HashSet<string>(Input.held);
            Time.time += Time.deltaTime;
        }

        public static void Reset()
        {
            components.Clear();
            coroutines.Clear();
            started.Clear();
            Time.time = 0;
            Random.generator = new System.Random(0);
        }
    }
}
