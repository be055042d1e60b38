// Stand-in for the game engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the
// engine, only the members that the game's scripts call and what host/ and the tests need to drive
// them. One static world: EnginePlayer loads the scenes that host/ lays out, and runs frames and
// coroutines on fixed steps of game time when host/ or a test lets it. No rendering, no physics;
// a transform's position and rotation are world values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a GameObject can be copied in this stub; Unity's Instantiate also copies components
        /// and other objects, where this cast throws.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Clone();

        /// <summary>
        /// Removed at once and only for a GameObject; Unity delays destruction until after the
        /// current Update loop and can also destroy a single component.
        /// </summary>
        public static void Destroy(Object obj) => ((GameObject)obj).Remove();

        public static T FindObjectOfType<T>() where T : Component =>
            EnginePlayer.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        readonly List<Component> components = new();
        internal bool destroyed;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EnginePlayer.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            EnginePlayer.Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            EnginePlayer.Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        /// <summary>Calls the method of that name on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A missing receiver is ignored here, unlike Unity, whose default SendMessage logs an
            // error when no behaviour has the method.
            foreach (var behaviour in GetComponents<MonoBehaviour>())
                EnginePlayer.Call(behaviour, methodName, value);
        }

        /// <summary>
        /// Only an exact object name matches here; Unity also accepts a path such as
        /// "Canvas/UIMenu".
        /// </summary>
        public static GameObject Find(string name) => EnginePlayer.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => EnginePlayer.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

        /// <summary>Takes this object and its children out of the scene, as a destroyed object or an asset.</summary>
        internal void Remove()
        {
            transform.parent = null;
            foreach (var go in Tree().ToList())
            {
                go.destroyed = true;
                EnginePlayer.objects.Remove(go);
            }
        }

        /// <summary>Copies this object, its children and their components into the scene; references within the copy are pointed at the copy.</summary>
        internal GameObject Clone()
        {
            var map = new Dictionary<Object, Object>();
            var tree = Tree().ToList();
            foreach (var source in tree)
            {
                var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
                map[source] = copy;
                map[source.transform] = copy.transform;
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
                copy.transform.parent = source.transform.parent == null ? null : (Transform)map[source.transform.parent];
            }
            // Components are copied once every object exists, so that no Awake runs before the references are pointed at the copy.
            foreach (var source in tree)
            {
                var copy = (GameObject)map[source];
                foreach (var component in source.components.Skip(1))
                {
                    // Copies every field, private and unserialized ones included; Unity's
                    // Instantiate copies only serialized fields and leaves the rest at their
                    // defaults.
                    var c = component.Copy();
                    c.gameObject = copy;
                    if (c is MonoBehaviour b) b.awoken = b.started = false;
                    copy.components.Add(c);
                    map[component] = c;
                }
            }
            foreach (var c in map.Values.OfType<Component>().Where(c => c is not Transform))
                for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(c, mapped);
                        else if (value is Object[] array)
                        {
                            var copy = (Object[])array.Clone();
                            for (int i = 0; i < copy.Length; i++)
                                if (copy[i] != null && map.TryGetValue(copy[i], out var element)) copy[i] = element;
                            field.SetValue(c, copy);
                        }
                    }
            var root = (GameObject)map[this];
            root.name += "(Clone)";
            EnginePlayer.Wake();
            return root;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }

        public void SetParent(Transform value) => parent = value;
        /// <summary>
        /// Same as rotation even under a parent; in Unity localRotation is relative to the parent.
        /// </summary>
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 localEulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => EnginePlayer.StartCoroutine(this, routine);
    }

    /// <summary>
    /// No physics, so a Collider never raises OnTriggerEnter by itself here; host/ sends that
    /// message.
    /// </summary>
    public class Collider : Component { }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        /// <summary>A copy of the array each way: changing an element of what the getter returns changes nothing.</summary>
        public Material[] materials
        {
            get => (Material[])shared.Clone();
            set => shared = (Material[])value.Clone();
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class AudioSource : Component
    {
        /// <summary>How often it was played: there is no sound here.</summary>
        public int plays;
        public void Play() => plays++;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal Num.Vector3 Numerics => new(x, y, z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.Numerics + b.Numerics);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.Numerics - b.Numerics);
    }

    /// <summary>A rotation; Euler angles in degrees, turned about z, then x, then y.</summary>
    public struct Quaternion
    {
        const float Degrees = 180f / MathF.PI;
        Num.Quaternion q;

        public static Quaternion identity => new() { q = Num.Quaternion.Identity };
        public static Quaternion Euler(float x, float y, float z) => new() { q = Num.Quaternion.CreateFromYawPitchRoll(y / Degrees, x / Degrees, z / Degrees) };
        public static Vector3 operator *(Quaternion rotation, Vector3 v) => new(Num.Vector3.Transform(v.Numerics, rotation.q));

        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = Num.Vector3.Normalize(forward.Numerics);
            return Euler(-MathF.Asin(f.Y) * Degrees, MathF.Atan2(f.X, f.Z) * Degrees, 0f);
        }

        public Vector3 eulerAngles
        {
            get
            {
                var forward = this * new Vector3(0, 0, 1);
                var right = this * new Vector3(1, 0, 0);
                var up = this * new Vector3(0, 1, 0);
                static float Angle(float radians) => (radians * Degrees + 360f) % 360f;
                return new Vector3(Angle(-MathF.Asin(Math.Clamp(forward.y, -1f, 1f))), Angle(MathF.Atan2(forward.x, forward.z)), Angle(MathF.Atan2(right.y, up.y)));
            }
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float timeScale = 1f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        internal int sceneBuildIndex;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum SystemLanguage { Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Turkish, Unknown }

    public static class Application
    {
        /// <summary>From the process's culture, which follows LANG.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                var neutral = culture.IsNeutralCulture ? culture : culture.Parent;
                return Enum.TryParse(neutral.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static event Action quitting;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        /// <summary>
        /// Only raises quitting; Unity also ends the player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Kept in a file, so that what is saved survives a restart.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "driftgame", "playerprefs.txt");
        static Dictionary<string, object> values;
        static string loadedPath;

        static Dictionary<string, object> Values
        {
            get
            {
                if (loadedPath == path) return values;
                loadedPath = path;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (var parts in File.ReadAllLines(path).Select(line => line.Split('\t', 3)))
                        values[parts[1]] = parts[0] switch
                        {
                            "int" => int.Parse(parts[2], CultureInfo.InvariantCulture),
                            "float" => float.Parse(parts[2], CultureInfo.InvariantCulture),
                            _ => parts[2],
                        };
                return values;
            }
        }

        static void Set(string key, object value)
        {
            // Every Set rewrites the whole file at once, where Unity keeps changes in memory until
            // Save or quitting.
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, values.Select(v => (v.Value switch { int => "int", float => "float", _ => "string" }) + "\t" + v.Key + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            if (File.Exists(path)) File.Delete(path);
        }
    }

    /// <summary>The prefabs that host/ provides, by path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new();

        public static void Add(string path, GameObject prefab)
        {
            prefab.Remove();
            assets[path] = prefab;
        }

        public static Object Load(string path) => assets.GetValueOrDefault(path);
    }

    /// <summary>
    /// The engine player: the build settings that host/ fills, the objects of the loaded scene, and
    /// the loop that calls Awake, Start and Update and runs coroutines, a frame at a time.
    /// </summary>
    public static class EnginePlayer
    {
        public const float frameTime = 0.005f;
        public static readonly List<(string name, Action layout)> buildSettings = new();
        public static readonly List<GameObject> objects = new();
        internal static int activeScene, frame;
        internal static int? pendingScene;
        internal static AsyncOperation pendingAsync;
        static double time;
        static bool loading;
        static readonly List<Routine> routines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double until;
            public int frame;
        }

        /// <summary>Replaces the loaded objects with those that host/ lays out for that build index.</summary>
        public static void LoadScene(int buildIndex)
        {
            pendingScene = null;
            pendingAsync = null;
            foreach (var go in objects.ToList()) go.Remove();
            routines.Clear();
            activeScene = buildIndex;
            loading = true;
            try { buildSettings[buildIndex].layout(); }
            finally { loading = false; }
            Wake();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / frameTime); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            frame++;
            if (pendingScene is int index)
            {
                pendingScene = null;
                LoadScene(index);
            }
            if (pendingAsync != null && pendingAsync.progress >= 0.9f)
            {
                var operation = pendingAsync;
                pendingAsync = null;
                LoadScene(operation.sceneBuildIndex);
                operation.progress = 1f;
                operation.isDone = true;
            }
            else if (pendingAsync != null)
                pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.3f);
            time += frameTime * Time.timeScale;
            Wake();
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Behaviours()) Call(b, "Update");
            foreach (var r in routines.ToList())
                if (!r.owner.gameObject.destroyed && r.frame < frame && time >= r.until) Step(r);
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(b => b.gameObject.activeInHierarchy && !b.gameObject.destroyed);

        /// <summary>Awake for each behaviour whose object is active for the first time.</summary>
        internal static void Wake()
        {
            if (loading) return;
            foreach (var b in Behaviours().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine r)
        {
            bool more;
            try { more = r.steps.MoveNext(); }
            catch (Exception e) { Console.Error.WriteLine(e); more = false; }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            r.until = r.steps.Current is WaitForSeconds wait ? time + wait.seconds - 1e-6 : time;
        }

        /// <summary>Calls a behaviour's method by name, as the engine does; an exception is logged, as the engine does.</summary>
        internal static void Call(MonoBehaviour b, string name, object value = null)
        {
            if (b.gameObject.destroyed) return;
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A scene is loaded at the start of the next frame, as the engine does.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EnginePlayer.pendingScene = sceneBuildIndex;
        public static void LoadScene(string sceneName) => LoadScene(EnginePlayer.buildSettings.FindIndex(s => s.name == sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EnginePlayer.pendingAsync = new AsyncOperation { sceneBuildIndex = sceneBuildIndex };
        public static Scene GetActiveScene() => new() { name = EnginePlayer.buildSettings[EnginePlayer.activeScene].name };
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Slider : Component
    {
        /// <summary>
        /// A plain field here: setting it neither clamps it to the range nor calls onValueChanged,
        /// both of which Unity's Slider does.
        /// </summary>
        public float value, maxValue = 1f;
        /// <summary>What the scene wires to the slider; host/ calls it when the player moves it.</summary>
        public Action onValueChanged;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}
