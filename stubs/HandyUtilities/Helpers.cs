// Stand-in for HandyUtilities (an outside utility package, not in this repo): Helper.Remap,
// Geometry's random vectors and the Extensions the scripts call (list items, colour and vector
// setters, the camera's view size).
using System.Collections.Generic;
using UnityEngine;

namespace HandyUtilities
{
    public static class Helper
    {
        /// <summary>Maps value from [from1, to1] onto [from2, to2], unclamped.</summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
    }

    public static class Geometry
    {
        /// <summary>A random direction in the plane times a length in [min, max].</summary>
        public static Vector2 RandomVector2(float min, float max)
        {
            float a = UnityEngine.Random.Range(0f, 2f * System.MathF.PI);
            float l = UnityEngine.Random.Range(min, max);
            return new Vector2(System.MathF.Cos(a) * l, System.MathF.Sin(a) * l);
        }

        /// <summary>A random direction in space (uniform over the sphere) times a length in [min, max].</summary>
        public static Vector3 RandomVector3(float min, float max)
        {
            float z = UnityEngine.Random.Range(-1f, 1f);
            float a = UnityEngine.Random.Range(0f, 2f * System.MathF.PI);
            float r = System.MathF.Sqrt(1f - z * z);
            float l = UnityEngine.Random.Range(min, max);
            return new Vector3(r * System.MathF.Cos(a) * l, r * System.MathF.Sin(a) * l, z * l);
        }
    }

    public static class Extensions
    {
        public static T LastItem<T>(this IList<T> list)
        {
            return list[list.Count - 1];
        }

        /// <summary>The item after index, wrapping to the first after the last.</summary>
        public static T NextItem<T>(this List<T> list, int index)
        {
            return list[(index + 1) % list.Count];
        }

        /// <summary>A random element of the array.</summary>
        public static T Random<T>(this T[] array)
        {
            return array[UnityEngine.Random.Range(0, array.Length)];
        }

        public static Color SetAlpha(this Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Vector3 SetY(this Vector3 v, float y)
        {
            v.y = y;
            return v;
        }

        public static Vector3 SetZ(this Vector3 v, float z)
        {
            v.z = z;
            return v;
        }

        /// <summary>
        /// The world size of an orthographic camera's view: width 2 * orthographicSize * aspect,
        /// height 2 * orthographicSize (z is 1, so it can be used as a scale).
        /// </summary>
        public static Vector3 GetSize(this Camera cam)
        {
            float h = 2f * cam.orthographicSize;
            return new Vector3(h * cam.aspect, h, 1f);
        }
    }
}
