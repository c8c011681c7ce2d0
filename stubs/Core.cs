/*
 * Stand-in for the Unity engine's math, physics, camera, media and platform classes: the members
 * that the game's scripts call, doing their work in plain .NET. There is no renderer, no sound
 * device and no browser here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        /// <summary>
        /// Any index other than 0 or 1 gives z in this stub; Unity throws for an index outside 0 to
        /// 2.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;

        // Eases from a towards b by t, the short way round 360 degrees.
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360f);
            if (delta > 180f) delta -= 360f;
            return a + delta * Math.Clamp(t, 0f, 1f);
        }

        // Smooth value noise in 0..1: hashed lattice values blended with a smoothstep.
        public static float PerlinNoise(float x, float y)
        {
            // Unity's PerlinNoise is gradient noise, so this stub gives other values for the same
            // input.
            int ix = (int)MathF.Floor(x), iy = (int)MathF.Floor(y);
            float fx = Smooth(x - ix), fy = Smooth(y - iy);
            float low = Lerp(Lattice(ix, iy), Lattice(ix + 1, iy), fx);
            float high = Lerp(Lattice(ix, iy + 1), Lattice(ix + 1, iy + 1), fx);
            return Lerp(low, high, fy);
        }

        static float Smooth(float t) => t * t * (3f - 2f * t);
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        static float Lattice(int x, int y)
        {
            uint h = (uint)(x * 374761393 + y * 668265263);
            h = (h ^ (h >> 13)) * 1274126177u;
            return (h ^ (h >> 16)) / (float)uint.MaxValue;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center + size * -0.5f;
        public Vector3 max => center + size * 0.5f;
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        /// <summary>
        /// These bounds ignore the transform's scale and rotation; Unity's Collider.bounds are in
        /// world space and include them.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class BoxCollider : Collider { }

    public class Renderer : Component
    {
        public Vector3 size = Vector3.one;
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        internal float distance;
    }

    public static class Physics
    {
        // The nearest active collider along the ray, by its bounds.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = EngineHost.Live<Collider>().Select(c => new RaycastHit { collider = c, distance = Distance(ray, c.bounds) })
                .Where(h => h.distance >= 0f).OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }

        static float Distance(Ray ray, Bounds b)
        {
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (d == 0f)
                {
                    if (o < b.min[i] || o > b.max[i]) return -1f;
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray starting inside a box gets distance 0 and hits it here; Unity's Raycast
            // doesn't report a collider the ray starts inside.
            return near <= far ? near : -1f;
        }
    }

    // An orthographic camera looking along -z; orthographicSize is half the view's height.
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        public static Camera main => Object.FindObjectOfType<Camera>();
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Ray ScreenPointToRay(Vector3 point) => new Ray(new Vector3(
            transform.position.x + (point.x - Screen.width / 2f) * UnitsPerPixel,
            transform.position.y + (point.y - Screen.height / 2f) * UnitsPerPixel,
            transform.position.z), new Vector3(0f, 0f, -1f));

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f,
            (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, 0f);
    }

    public class Light : Component
    {
        public float intensity = 1f;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays its clip's length in frame time, then stops at the end; there is no sound device.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            // As in the engine, a clip that plays to its end stops and goes back to its start.
            time += deltaTime;
            if (time >= clip.length) Stop();
        }
    }

    // Kept in a file in the home folder, written by Save and when the program quits.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs.json");
        static Dictionary<string, int> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        // The monitor's resolution; width and height are the window's.
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The change is immediate here; Unity applies SetResolution when the current frame
            // ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url) => Debug.Log("There is no browser here; Application.OpenURL would open " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty };
        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
