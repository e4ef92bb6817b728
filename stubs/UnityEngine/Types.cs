// Stand-in for the engine's value types and services (UnityEngine): vectors, time, input, random
// numbers, logging, cameras, bodies and boxes, audio, blank named art, saved preferences, web
// requests and coroutine waits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 right
        {
            get { return new Vector2(1, 0); }
        }

        public static Vector2 operator *(Vector2 v, float d)
        {
            return new Vector2(v.x * d, v.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }

    public struct Rect
    {
        public Vector2 size;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    /// <summary>
    /// Seeded from the GAME_SEED setting when it is given, so a run can be repeated.
    /// </summary>
    public static class Random
    {
        private static readonly System.Random numbers = int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed) ? new System.Random(seed) : new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return numbers.Next(minInclusive, maxExclusive);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub; Unity gives true when running in the editor.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    /// <summary>
    /// The player sets the pointer and the one-frame press, release and key flags.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool pressed;
        internal static bool released;
        internal static bool escape;

        /// <summary>
        /// Only Fire1 is known here and any other name gives false; Unity throws for a button that
        /// its input settings do not define.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return buttonName == "Fire1" && pressed;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonName == "Fire1" && released;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && escape;
        }

        internal static void EndFrame()
        {
            pressed = released = escape = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class Sprite : Object
    {
        public Rect rect;

        internal Sprite(string name, float width, float height)
        {
            this.name = name;
            rect.size = new Vector2(width, height);
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        internal int plays;

        /// <summary>
        /// Only counts plays in this stub, with no sound; Unity plays the clip.
        /// </summary>
        public void Play()
        {
            plays++;
        }
    }

    public class Renderer : Component
    {
        public Bounds bounds { get; internal set; }
    }

    /// <summary>
    /// A portrait screen of Width by Height pixels, PixelsPerUnit pixels to a world unit.
    /// </summary>
    public class Camera : Behaviour
    {
        public const int Width = 720;
        public const int Height = 1280;
        public const float PixelsPerUnit = 100;

        /// <summary>
        /// Unlike Unity, the camera component need not be enabled to be found here.
        /// </summary>
        public static Camera main
        {
            get { return Engine.AllObjects().Where(go => go.tag == "MainCamera" && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
        }

        /// <summary>
        /// The screen is fixed at Width by Height and a unit is always PixelsPerUnit pixels; Unity
        /// uses the real screen and the camera's projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 at = transform.position;
            return new Vector3(at.x + (position.x - Width / 2) / PixelsPerUnit, at.y + (position.y - Height / 2) / PixelsPerUnit, at.z + position.z);
        }
    }

    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints;
        public bool isKinematic;
        internal float speed;
        internal BoxCollider2D contact;
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>
    /// Ints, floats and strings kept in prefs.txt in the data folder that the GAME_DATA
    /// setting names ("data" by default), written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        internal static string DataFolder
        {
            get { return Environment.GetEnvironmentVariable("GAME_DATA") ?? "data"; }
        }

        private static string FilePath
        {
            get { return Path.Combine(DataFolder, "prefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(line => line.Split('\t')).ToDictionary(part => part[0], part => part[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static string Get(string key, char kind)
        {
            return Values.TryGetValue(key, out string value) && value[0] == kind ? value.Substring(1) : null;
        }

        private static void Set(string key, char kind, string value)
        {
            Values[key] = kind + value;
            Directory.CreateDirectory(DataFolder);
            // Unity instead saves on PlayerPrefs.Save or when the application quits.
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + pair.Value));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, 'i');
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string value = Get(key, 'f');
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value);
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Makes no network call: it is done at once, with a blank texture named after its URL.
    /// </summary>
    public class WWW : IDisposable
    {
        public Texture2D texture { get; private set; }

        public WWW(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            texture = new Texture2D { name = url };
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A plain class in this stub, not a Transform or component as in Unity.
    /// </summary>
    public class RectTransform
    {
        public Vector2 sizeDelta;
    }
}
