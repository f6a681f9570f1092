// Stand-in for the HUF framework's utilities: HUF.Utils (HSingleton<T>, Mathf, Debug),
// HUF.Utils.Extensions (string extensions) and HUF.Utils.Classes (list extensions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace HUF.Utils
{
    // A MonoBehaviour with one instance: the one in the scene, or one made on a new GameObject when asked for.
    public abstract class HSingleton<T> : MonoBehaviour where T : HSingleton<T>
    {
    }

    public static class Mathf
    {
        // Short text of a number: a value that has its own Repr() (the game's big numbers) gives that,
        // other numbers their invariant text.
        public static string Repr(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            MethodInfo repr = value.GetType().GetMethod("Repr", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (repr != null && repr.ReturnType == typeof(string))
            {
                return (string)repr.Invoke(value, null);
            }
            return value is IFormattable formattable
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : value.ToString();
        }
    }

    public static class Debug
    {
    }
}

namespace HUF.Utils.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

namespace HUF.Utils.Classes
{
    public static class ListExtensions
    {
        // An element picked with the engine's random numbers (default for an empty list).
        public static T GetRandomElement<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default;
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
