// Stand-in for the Unity engine (not the engine itself): the members of UnityEngine, UnityEngine.UI,
// UnityEngine.Events, UnityEngine.SocialPlatforms and UnityEngine.Advertisements that the game's
// scripts and its start call, each doing the plain real thing on this machine. There is no
// renderer, device, asset store or ad network: sounds and opened URLs print on standard output,
// and Debug.Log writes to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
    public class Object {
        public string name;

        /// <summary>Clones the object with its components and calls Awake on the clone at once.</summary>
        public static GameObject Instantiate(GameObject original) {
            var clone = new GameObject(original.name);
            clone.SetActive(original.activeSelf);
            clone.transform.position = original.transform.position;
            clone.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => !(c is Transform))) {
                var copy = (Component)component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (var behaviour in clone.GetComponents<MonoBehaviour>()) {
                behaviour.awoken = true;
                PlayerLoop.Call(behaviour, "Awake");
            }
            return clone;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName) {
            foreach (var behaviour in GetComponents<MonoBehaviour>()) PlayerLoop.Call(behaviour, methodName);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() where T : Component => gameObject.GetComponents<T>();
        internal object Copy() => MemberwiseClone();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) { PlayerLoop.StartCoroutine(routine); }
    }

    /// <summary>
    /// The player loop: each frame Time moves on by a fixed step (simulated, with no waiting),
    /// Awake runs on every active MonoBehaviour not yet awake, then Start, then Update, then the
    /// coroutines whose WWW is done; a click set with Input.Click lasts for one frame.
    /// </summary>
    public static class PlayerLoop {
        public const float step = 0.05f;
        public static List<GameObject> objects = new List<GameObject>();
        static List<IEnumerator> routines = new List<IEnumerator>();

        /// <summary>True while a coroutine waits on a download, until it has resumed.</summary>
        public static bool Waiting => routines.Any(r => r.Current is WWW);

        /// <summary>Empties the scene, for a new start in the same process.</summary>
        public static void Reset() {
            objects.Clear();
            routines.Clear();
        }

        public static void Frame() {
            Time.time = Time.fixedTime += step;
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
            foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Call(b, "Update");
            foreach (var routine in routines.ToList()) {
                if (!(routine.Current is WWW www && !www.isDone) && !routine.MoveNext()) routines.Remove(routine);
            }
            Input.down = false;
        }

        internal static void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) routines.Add(routine);
        }

        /// <summary>Calls a script's own method by name; as in Unity, an exception is logged and play goes on.</summary>
        internal static void Call(MonoBehaviour behaviour, string method) {
            try {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Debug.Log(e.InnerException);
            }
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
    }

    public class Transform : Component {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent) {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static float Distance(Vector3 a, Vector3 b) {
            double dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>t is clamped to [0, 1]; at 1 the result is exactly b.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            if (t >= 1) return b;
            if (t <= 0) return a;
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public static class Mathf {
        public const float Epsilon = float.Epsilon;
        public static float Abs(float f) => Math.Abs(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random {
        static System.Random generator = new System.Random();
        public static int seed { set { generator = new System.Random(value); } }
        /// <summary>From min up to max, max left out.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public enum TouchPhase { Ended }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>No touch screen here: the host sets one mouse click, down for one frame.</summary>
    public static class Input {
        internal static bool down;
        public static Vector3 mousePosition;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static void Click(Vector3 position) {
            mousePosition = position;
            down = true;
        }
    }

    /// <summary>Screen and world coordinates are the same here.</summary>
    public class Camera {
        public static Camera main = new Camera();
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public struct RaycastHit2D {
        public Transform transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
    }

    public static class Physics2D {
        /// <summary>Hits an enabled BoxCollider2D of an active object whose box holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
            foreach (var go in PlayerLoop.objects.Where(o => o.activeInHierarchy)) {
                foreach (var box in go.GetComponents<BoxCollider2D>().Where(b => b.enabled)) {
                    Vector3 at = go.transform.position, scale = go.transform.localScale;
                    if (Math.Abs(origin.x - at.x) <= box.size.x * scale.x / 2 && Math.Abs(origin.y - at.y) <= box.size.y * scale.y / 2) {
                        return new RaycastHit2D { transform = go.transform };
                    }
                }
            }
            return new RaycastHit2D();
        }
    }

    public class BoxCollider2D : Behaviour {
        public Vector2 size = new Vector2(1, 1);
    }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class Sprite : Object {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { name = texture.name + " " + rect.width + "x" + rect.height };
    }

    public class Texture2D : Object {
        public int width, height;

        /// <summary>Reads width and height from the PNG header.</summary>
        public Texture2D(byte[] png) {
            if (png.Length >= 24) {
                width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
                height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            }
        }
    }

    public class ParticleSystem : Component {
        public void Play() { Console.WriteLine("particles"); }
    }

    /// <summary>
    /// The controller's animation events: a trigger named in events calls that method through
    /// SendMessage, as Unity does when the clip ends.
    /// </summary>
    public class Animator : Behaviour {
        public Dictionary<string, string> events = new Dictionary<string, string>();

        public void SetTrigger(string name) {
            Debug.Log("animation " + name);
            if (events.TryGetValue(name, out var method)) gameObject.SendMessage(method);
        }
    }

    public class AudioClip : Object {
    }

    /// <summary>The speaker: a line for each clip played, with the pitch when it is not 1.</summary>
    public class AudioSource : Behaviour {
        public float pitch = 1;
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound " + clip.name + (pitch != 1 ? " pitch " + pitch : "")); }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>No asset store here: a Sprite named by its path, a blank placeholder.</summary>
    public static class Resources {
        public static T Load<T>(string path) where T : Object, new() => new T { name = path };
    }

    /// <summary>Kept in a file in Application.persistentDataPath, so they last across runs.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs() {
            var path = Path.Combine(Application.persistentDataPath, "prefs.txt");
            if (path != file) {
                file = path;
                prefs = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return prefs;
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        static void Set(string key, string value) {
            Prefs()[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum SystemLanguage { English, German, Spanish, French, Italian, Portuguese, Russian, Unknown }

    public static class Application {
        static string dataPath;

        /// <summary>A folder in the user's local application data; settable, so that each test has a fresh one.</summary>
        public static string persistentDataPath {
            get => dataPath ??= Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "beehive")).FullName;
            set => dataPath = value;
        }

        /// <summary>The language of the current culture (LANG=de_DE.UTF-8 gives German).</summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentCulture.EnglishName.Split(" (")[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;

        /// <summary>The phone's browser.</summary>
        public static void OpenURL(string url) { Console.WriteLine("open " + url); }
    }

    /// <summary>A real HTTP GET, through the http_proxy setting when there is one; text is the body, empty on failure.</summary>
    public class WWW {
        readonly string url;
        readonly Task<byte[]> download;

        public WWW(string url) {
            this.url = url;
            download = Get(url);
        }

        static async Task<byte[]> Get(string url) {
            try {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }) return await client.GetByteArrayAsync(url);
            } catch (Exception e) {
                Debug.Log(url + ": " + e.Message);
                return new byte[0];
            }
        }

        public bool isDone => download.IsCompleted;
        public string text => Encoding.UTF8.GetString(download.Result);
        public Texture2D texture => new Texture2D(download.Result) { name = url };
    }

    public static class Social {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (var call in calls) call(); }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text;
    }

    public class Image : Behaviour {
        public Sprite sprite;
    }

    public class Button : Behaviour {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Advertisements {
    /// <summary>No ad network here: no ad is ever ready.</summary>
    public static class Advertisement {
        public static bool IsReady() => false;
        public static void Show() { Debug.Log("ad shown"); }
    }
}
