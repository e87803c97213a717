using System.Collections.Generic;
using UnityEngine;

public static class Resource_Loader {
    // string is a relative path to Resources folder
    public static Dictionary<string, object> loaded = new Dictionary<string, object>();

    /// <summary>
    /// Caches by path; a path that fails to load caches null, and later calls return default(T)
    /// with a warning.
    /// </summary>
    public static T Load<T>(string what) {
        if (!loaded.ContainsKey(what))
            loaded[what] = Resources.Load(what);

        if (loaded[what] is T)
            return (T)loaded[what];
        else {
            Debug.LogWarning("Invalid Type: " + typeof(T) + "; " + what);
            return default(T);
        }
    }

    public static object Load(string what) {
        if (!loaded.ContainsKey(what))
            loaded[what] = Resources.Load(what);

        return loaded[what];
    }

    /// <summary>
    /// The Transform argument only selects this overload; the cached object must be a GameObject or
    /// the cast throws.
    /// </summary>
    public static Transform Load(string what, Transform _null) {
        if (!loaded.ContainsKey(what))
            loaded[what] = Resources.Load(what);

        return ((GameObject)loaded[what]).transform;
    }

    /// <summary>
    /// Shares the cache with the other overloads, so a path first loaded as another type makes this
    /// cast throw.
    /// </summary>
    public static Sprite LoadSprite(string what) {
        if (!loaded.ContainsKey(what))
            loaded[what] = Resources.Load<Sprite>(what);

        return (Sprite)loaded[what];
    }
}
