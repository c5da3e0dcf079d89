// Stand-in for the Unity engine core (UnityEngine): a plain object world with the members the
// game's scripts call, run by a host (example/ or a test) instead of the Unity player.
// Rules: blank objects fill empty serialized fields, Awake/Start run on AddComponent, Destroy
// takes effect at EndFrame, coroutines run to their end at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Only the name and the blank flag are copied; Unity's Instantiate clones the
            // original's components and children as well.
            GameObject go = new GameObject(original.name) { blank = original.blank };
            go.transform.SetParent(parent);
            return go;
        }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null && !World.pending.Contains(go)) World.pending.Add(go);
        }

        /// <summary>
        /// Inactive objects are found too, as in the tag searches below; Unity's FindObjectsOfType
        /// and FindGameObjectsWithTag skip inactive objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            World.objects.SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as GameObject) ?? ((Component)target).gameObject).kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool blank, kept;
        internal readonly List<Component> components = new List<Component>();
        public RectTransform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject() : this("GameObject") { }
        public GameObject(string _name)
        {
            name = _name;
            transform = new RectTransform { gameObject = this };
            World.objects.Add(this);
        }

        /// <summary>
        /// No OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Leere serialisierte Referenzen bekommen leere Objekte, dann Awake und Start
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity's AddComponent leaves these references null. Here each one gets an
                    // inactive blank, and an array of engine objects gets three.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                    if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array a = Array.CreateInstance(f.FieldType.GetElementType(), 3);
                        for (int i = 0; i < 3; i++) a.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i), i);
                        f.SetValue(c, a);
                    }
                    else if (typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(c, Blank(f.FieldType, f.Name));
                }
            // Awake runs even when the object is inactive, as blanks are; Unity waits until the
            // object becomes active.
            c.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            c.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            return c;
        }

        static Object Blank(Type type, string _name)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                return (Object)Activator.CreateInstance(type, true);
            GameObject go = new GameObject(_name) { blank = true };
            go.SetActive(false);
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }

        // Leere Objekte geben jede konkrete Komponente heraus
        public Component GetComponent(Type type)
        {
            if (type.IsAssignableFrom(typeof(RectTransform))) return transform;
            Component c = components.FirstOrDefault(type.IsInstanceOfType);
            if (c == null && blank && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public static GameObject FindWithTag(string _tag) => FindGameObjectWithTag(_tag);
        public static GameObject FindGameObjectWithTag(string _tag) => World.objects.FirstOrDefault(o => o.tag == _tag && !o.destroyed);
        public static GameObject[] FindGameObjectsWithTag(string _tag) => World.objects.Where(o => o.tag == _tag && !o.destroyed).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public RectTransform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        // Coroutinen laufen sofort bis zum Ende
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext()) { }
            return new Coroutine();
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class ScriptableObject : Object { }
    public sealed class Coroutine { }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { } }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color black => new Color(0, 0, 0);
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        // Eine Einstellung; Tests setzen einen frischen Ordner
        public static string persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QuizGame");
        public static string version = "0.0.0";
    }

    // Die Welt aller Objekte; der Host beendet Frames und setzt sie zurueck
    public static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> pending = new List<GameObject>();
        internal static event Action reset;

        public static void EndFrame()
        {
            foreach (GameObject go in pending.ToList()) Drop(go);
            pending.Clear();
        }

        internal static void Drop(GameObject go)
        {
            go.destroyed = true;
            go.transform.SetParent(null);
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToList()) Drop(child.gameObject);
            // OnDestroy is not called, unlike Unity.
            foreach (Component c in go.components) c.destroyed = true;
        }

        // Szenenwechsel: alles ausser den mitgenommenen Objekten faellt weg
        internal static void DropScene()
        {
            foreach (GameObject go in objects.Where(o => !o.kept).ToList()) Drop(go);
            pending.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) Drop(go);
            pending.Clear();
            reset?.Invoke();
        }
    }
}
