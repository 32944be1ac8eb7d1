// Stand-in for the Unity engine, which cannot run here. It is not the engine: it holds only the members that
// src/ calls, written from those callers, doing plain work. The host (example/ or tests/) registers scenes,
// feeds keys, touches and tilt, and runs frames with Engine.Frame().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Only null gives false in this stub; Unity's operator also gives false for a destroyed
        /// object.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null);
        }

        /// <summary>
        /// Only active MonoBehaviours are searched in this stub, so a type such as Camera or
        /// Rigidbody gives null, unlike Unity, which finds any active object of that type.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.ActiveBehaviours().OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.sceneObjects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Awake waits here for the next Engine.Frame, while Unity calls Awake inside AddComponent
        /// on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // Calls the method of that name, private ones too, on each behaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            // A message no behaviour has is ignored silently in this stub; Unity's SendMessage by
            // default logs an error when nothing receives it.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }

        // Finds an active object by name, or by a path of names such as "GUI/dispTime".
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            return Engine.sceneObjects.FirstOrDefault(obj => obj.activeInHierarchy && obj.HasPath(names));
        }

        bool HasPath(string[] names)
        {
            Transform current = transform;
            for (int i = names.Length - 1; i >= 0; i--)
            {
                if (current == null || current.name != names[i])
                {
                    return false;
                }
                current = current.parent;
            }
            return true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        bool awoken, started;

        internal void Call(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        // Runs one phase of the frame; Awake and Start come first, once each.
        internal void Step(string phase)
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake", null);
            }
            if (phase != "Awake" && !started)
            {
                started = true;
                Call("Start", null);
            }
            if (phase == "Update" || phase == "LateUpdate")
            {
                Call(phase, null);
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        float yaw;

        public Transform parent
        {
            get { return parentTransform; }
            // Setting null throws here, and a reparented child stays in the old parent's list; in
            // Unity null detaches the object.
            set
            {
                parentTransform = value;
                value.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 forward
        {
            get { return new Vector3((float)Math.Sin(yaw * Math.PI / 180), 0, (float)Math.Cos(yaw * Math.PI / 180)); }
        }

        /// <summary>
        /// Only the y angle is kept; x and z are ignored, unlike Unity's Rotate.
        /// </summary>
        public void Rotate(float x, float y, float z)
        {
            yaw += y;
        }

        public void LookAt(Transform target)
        {
            Vector3 toward = target.position - position;
            yaw = (float)(Math.Atan2(toward.x, toward.z) * 180 / Math.PI);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp(t, 0, 1);
        }

        public override string ToString()
        {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4
    }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
    }

    public class Collider : Component
    {
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;

        // The active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                GameObject found = Engine.sceneObjects.FirstOrDefault(obj => obj.activeInHierarchy && obj.tag == "MainCamera");
                return found == null ? null : found.GetComponent<Camera>();
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// A fixed 1/60 second scaled by timeScale, where Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return timeScale / 60f; } }
        public static float unscaledDeltaTime { get { return 1 / 60f; } }
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow
    }

    public static class Input
    {
        // The device's tilt, which the host sets.
        public static Vector3 acceleration;
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

        // The host presses or releases a key; the next frame sees it.
        public static void HostKey(KeyCode key, bool down)
        {
            (down ? pressed : released).Add(key);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key) { return values.TryGetValue(key, out object value) ? (int)value : 0; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static string GetString(string key) { return values.TryGetValue(key, out object value) ? (string)value : string.Empty; }

        public static void SetString(string key, string value) { values[key] = value; }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void Save() { }

        public static void DeleteAll() { values.Clear(); }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // Stand-in for the sign-in and leaderboard service: no player is ever signed in, so every report fails.
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + score + " for leaderboard " + board + " not sent: no player signed in");
            callback(false);
        }
    }

    // The engine's loop, which the host runs one frame at a time.
    public static class Engine
    {
        internal static List<GameObject> sceneObjects = new List<GameObject>();

        static List<T> ActiveComponents<T>() where T : Component
        {
            return sceneObjects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>()).ToList();
        }

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            return ActiveComponents<MonoBehaviour>();
        }

        public static void Frame()
        {
            SceneManagement.SceneManager.LoadPending();
            foreach (string phase in new[] { "Awake", "Start", "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour behaviour in ActiveBehaviours())
                {
                    behaviour.Step(phase);
                }
            }
            // Moves each active body by its velocity alone: no gravity or collisions, and
            // constraints are ignored, unlike Unity, where a frozen axis does not move.
            foreach (Rigidbody body in ActiveComponents<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            Input.EndFrame();
        }
    }
}

namespace UnityEngine.UI
{
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string loadedScene, pendingScene;

        // The host registers the builder of a scene under its name.
        public static void Register(string name, Action builder)
        {
            builders[name] = builder;
        }

        public static void LoadScene(string name)
        {
            pendingScene = name;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = loadedScene };
        }

        // At the start of a frame: unloads the scene and builds the pending one, if any.
        internal static void LoadPending()
        {
            if (pendingScene == null)
            {
                return;
            }
            loadedScene = pendingScene;
            pendingScene = null;
            Engine.sceneObjects = new List<GameObject>();
            // An unregistered name gives an empty scene under that name in this stub, where Unity
            // refuses a scene not in the build.
            if (builders.TryGetValue(loadedScene, out Action build))
            {
                build();
            }
        }
    }
}
