// Stand-in for Unity's Time, Input, PlayerPrefs, Resources, Debug, Screen, coroutines and SceneManager,
// written for this project from the calls in src/, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }
        internal static int s_frameCount;

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_frameCount = 0;
        }

        static Time()
        {
            Reset();
        }
    }

    public enum KeyCode
    {
        None,
        A,
        D
    }

    public static class Input
    {
        internal static bool s_down;
        internal static bool s_held;
        internal static bool s_releaseAfterFrame;
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_down;
        }

        /// <summary>
        /// Only the left button, number 0, can ever read as down here.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && (s_held || s_down);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        internal static void Press(float x)
        {
            mousePosition = new Vector3(x, Screen.height / 2f, 0f);
            s_down = true;
            s_held = true;
            s_releaseAfterFrame = false;
        }

        internal static void EndFrame()
        {
            s_down = false;
            s_keysDown.Clear();
            if (s_releaseAfterFrame)
            {
                s_held = false;
                s_releaseAfterFrame = false;
            }
        }

        internal static void Reset()
        {
            s_down = false;
            s_held = false;
            s_releaseAfterFrame = false;
            s_keysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, while Unity reports the real screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// The context argument is ignored, and the text goes to standard error behind an "Error: "
        /// prefix.
        /// </summary>
        public static void LogError(object message, Object context = null)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        private static string s_file;

        internal static void SetFile(string path)
        {
            s_file = path;
            s_values.Clear();
            if (path == null || !File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3)
                {
                    continue;
                }
                string value = string.Join("\t", parts.Skip(2));
                switch (parts[1])
                {
                    case "int":
                        s_values[parts[0]] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        s_values[parts[0]] = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        s_values[parts[0]] = value;
                        break;
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            s_values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            s_values.Remove(key);
        }

        public static void Save()
        {
            if (s_file == null)
            {
                return;
            }
            var lines = s_values.Select(pair => pair.Key + "\t" + TypeName(pair.Value) + "\t" + Convert.ToString(pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : pair.Value, CultureInfo.InvariantCulture));
            File.WriteAllLines(s_file, lines);
        }

        private static string TypeName(object value)
        {
            return value is int ? "int" : value is float ? "float" : "string";
        }

        internal static void Reset()
        {
            s_values.Clear();
            s_file = null;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return Host.s_resources.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            return asset as T;
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_routines = new Stack<IEnumerator>();
        internal bool m_stopped;
        internal bool m_finished;
        private object m_waitingFor;
        private float m_resumeAt;
        private int m_yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routines.Push(routine);
        }

        internal bool IsReady()
        {
            switch (m_waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= m_resumeAt - 1e-5f;
                case WaitForSecondsRealtime _:
                    return Time.unscaledTime >= m_resumeAt - 1e-5f;
                case Coroutine other:
                    return other.m_finished || other.m_stopped;
                default:
                    return Time.s_frameCount > m_yieldFrame;
            }
        }

        internal void Step()
        {
            while (m_routines.Count > 0)
            {
                IEnumerator routine = m_routines.Peek();
                bool running;
                try
                {
                    running = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    break;
                }
                if (!running)
                {
                    m_routines.Pop();
                    continue;
                }
                object current = routine.Current;
                if (current is IEnumerator nested)
                {
                    m_routines.Push(nested);
                    continue;
                }
                m_waitingFor = current;
                m_yieldFrame = Time.s_frameCount;
                if (current is WaitForSeconds wait)
                {
                    m_resumeAt = Time.time + wait.m_seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    m_resumeAt = Time.unscaledTime + realtime.m_seconds;
                }
                return;
            }
            m_finished = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public class AsyncOperation
    {
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, GameObject>> s_loaded = new List<KeyValuePair<string, GameObject>>();

        /// <summary>
        /// The mode is ignored and the scene is instantiated at once, so Single does not unload
        /// other scenes as in Unity. The returned operation has no progress or completion state.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            GameObject prefab;
            if (!Host.s_scenes.TryGetValue(sceneName, out prefab))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
                return null;
            }
            var instance = Object.Instantiate(prefab);
            instance.name = sceneName;
            s_loaded.Add(new KeyValuePair<string, GameObject>(sceneName, instance));
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            int index = s_loaded.FindIndex(pair => pair.Key == sceneName);
            if (index < 0)
            {
                return null;
            }
            Object.Destroy(s_loaded[index].Value);
            s_loaded.RemoveAt(index);
            return new AsyncOperation();
        }

        internal static void Reset()
        {
            s_loaded.Clear();
        }
    }
}
