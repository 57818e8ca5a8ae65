// Stand-in for the engine's value types and small static helpers (Vector3, Color, Sprite, Mathf,
// Random, Time, WaitForSeconds and the enums the scripts name).
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }

        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    // A blank sprite: missing art is a placeholder that only carries its resource name.
    public class Sprite : Object { }

    public struct Mathf
    {
        // As the engine: Math.Round, so halves go to the even neighbour.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // The max is excluded for ints; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return rng.Next(max + 1, min + 1);
            return rng.Next(min, max);
        }

        // Both bounds are included for floats.
        public static float Range(float min, float max)
        {
            return min + (float)(rng.Next(0, 1000001) / 1000000.0) * (max - min);
        }
    }

    public static class Time
    {
        public static float time { get { return (float)EngineHost.Now; } }
        public static float deltaTime { get { return (float)EngineHost.deltaTime; } }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum KeyCode { None, Escape }
}

// The engine's UI namespace: Stage.cs imports it and uses nothing of it. A namespace of a referenced
// assembly exists only through a type, hence this empty one.
namespace UnityEngine.UI
{
    internal static class Imported { }
}
