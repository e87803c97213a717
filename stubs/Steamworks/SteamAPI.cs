// Stands in for Steamworks.NET's SteamAPI (Init, RunCallbacks, Shutdown) and its callback dispatch
// (Callback<T>, CallResult<T>). Steam is a platform and sign-in service and is not rebuilt here: this
// is a local stand-in for the Steam client whose state lives in files under
// <Application.persistentDataPath>/steam/, one folder per feature (userstats/, remote/, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Steamworks {

    public static class SteamAPI {

        private static bool running = false;
        private static string root;
        private static ulong appId;
        private static ulong lastCall = 0;
        // Results and notifications wait here until the next RunCallbacks, never delivered inside a call.
        private static readonly Queue<Action> pending = new Queue<Action>();

        public static bool Init() {
            if (running) {
                return true;
            }
            try {
                root = Path.Combine(UnityEngine.Application.persistentDataPath, "steam");
                Directory.CreateDirectory(root);
            } catch (Exception) {
                return false;
            }
            // The game id this client reports in callbacks (m_nGameID). A real client gets it from the
            // launched app; this local stand-in reads the environment variable STEAM_APPID, default 0.
            ulong id;
            string env = Environment.GetEnvironmentVariable("STEAM_APPID");
            appId = ulong.TryParse(env, NumberStyles.None, CultureInfo.InvariantCulture, out id) ? id : 0;
            running = true;
            SteamUserStats.LoadLocal();
            return true;
        }

        public static void RunCallbacks() {
            // Only what was queued before this call runs; anything a handler queues waits for the next one.
            int count = pending.Count;
            for (int i = 0; i < count && running; i++) {
                pending.Dequeue()();
            }
        }

        public static void Shutdown() {
            running = false;
            pending.Clear();
            SteamUserStats.UnloadLocal();
        }

        internal static bool IsRunning { get { return running; } }
        internal static ulong AppId { get { return appId; } }

        /// <summary>The folder of one feature under steam/, created on use.</summary>
        internal static string Folder(string feature) {
            string path = Path.Combine(root, feature);
            Directory.CreateDirectory(path);
            return path;
        }

        internal static string RootFile(string name) {
            return Path.Combine(root, name);
        }

        /// <summary>Queues a notification for every Callback&lt;T&gt; registered at delivery time.</summary>
        internal static void Post<T>(T value) where T : struct {
            pending.Enqueue(delegate { Callback<T>.Deliver(value); });
        }

        /// <summary>Starts an async call whose result goes to the CallResult&lt;T&gt; set on the returned handle.</summary>
        internal static SteamAPICall_t PostResult<T>(T value) where T : struct {
            SteamAPICall_t call = new SteamAPICall_t(++lastCall);
            pending.Enqueue(delegate { CallResult<T>.Deliver(call, value, false); });
            return call;
        }

        /// <summary>Reads a text file of `name=value` lines (missing file: empty).</summary>
        internal static Dictionary<string, string> ReadPairs(string path) {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            if (!File.Exists(path)) {
                return pairs;
            }
            foreach (string line in File.ReadAllLines(path)) {
                int eq = line.IndexOf('=');
                if (eq > 0) {
                    pairs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return pairs;
        }

        internal static void WritePairs(string path, IEnumerable<KeyValuePair<string, string>> pairs) {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in pairs) {
                sb.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }
    }

    /// <summary>
    /// A persistent handler for one notification type, kept from Create on. Creating one again for the same
    /// handler (method and target) replaces the earlier one, so a handler runs once per notification.
    /// </summary>
    public sealed class Callback<T> where T : struct {

        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func) {
            Callback<T> callback = new Callback<T>();
            callback.func = func;
            registered.RemoveAll(delegate (Callback<T> old) { return old.func != null && old.func.Equals(func); });
            registered.Add(callback);
            return callback;
        }

        internal static void Deliver(T value) {
            foreach (Callback<T> callback in registered.ToArray()) {
                if (callback.func != null) {
                    callback.func(value);
                }
            }
        }
    }

    /// <summary>Receives the result of the one async call it was last Set to, once.</summary>
    public sealed class CallResult<T> where T : struct {

        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly Dictionary<ulong, List<CallResult<T>>> waiting = new Dictionary<ulong, List<CallResult<T>>>();
        private APIDispatchDelegate func;
        private ulong call = 0;

        public static CallResult<T> Create(APIDispatchDelegate func) {
            CallResult<T> result = new CallResult<T>();
            result.func = func;
            return result;
        }

        /// <summary>Waits for this call instead of any earlier one. The invalid handle (0) never completes.</summary>
        public void Set(SteamAPICall_t hAPICall) {
            List<CallResult<T>> list;
            if (call != 0 && waiting.TryGetValue(call, out list)) {
                list.Remove(this);
            }
            call = hAPICall.m_SteamAPICall;
            if (call == 0) {
                return;
            }
            if (!waiting.TryGetValue(call, out list)) {
                list = new List<CallResult<T>>();
                waiting[call] = list;
            }
            list.Add(this);
        }

        internal static void Deliver(SteamAPICall_t hAPICall, T value, bool ioFailure) {
            List<CallResult<T>> list;
            if (!waiting.TryGetValue(hAPICall.m_SteamAPICall, out list)) {
                return;
            }
            waiting.Remove(hAPICall.m_SteamAPICall);
            foreach (CallResult<T> result in list) {
                result.call = 0;
                if (result.func != null) {
                    result.func(value, ioFailure);
                }
            }
        }
    }
}
