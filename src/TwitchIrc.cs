using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// A small read-only IRC client: joins #Options.Twitch_ChannelName anonymously on the chat server
/// named by the environment variable TWITCH_IRC ("host:port", default Twitch's chat host) and
/// collects the names of the chatters, in arrival order, for new knights to take.
/// The socket is read on a background thread; log lines are queued and printed in Update.
/// </summary>
public class TwitchIrc : MonoBehaviour {

    public static TwitchIrc instance;

    private static readonly object nameLock = new object();
    private static List<string> usernames = new List<string>();
    private static int usernamesTaken = 0;

    private readonly object logLock = new object();
    private Queue<string> logQueue = new Queue<string>();

    private string channel = string.Empty;
    private volatile TcpClient client; // the current connection; a thread whose socket is no longer this one ends quietly
    private Thread thread;

    void Awake() {
        instance = this;
    }

    void Start() {
        CheckChannel();
    }

    void Update() {
        CheckChannel();
        while (true) {
            string line;
            lock (logLock) {
                if (logQueue.Count == 0) break;
                line = logQueue.Dequeue();
            }
            Debug.Log(line);
        }
    }

    void OnDestroy() {
        Disconnect();
        if (instance == this) instance = null;
    }

    private void CheckChannel() {
        string wanted = (Options.Twitch_ChannelName ?? string.Empty).Trim().TrimStart('#').ToLowerInvariant();
        if (wanted == channel) return;
        Disconnect();
        channel = wanted;
        if (channel != string.Empty) Connect();
    }

    private void Connect() {
        string server = Environment.GetEnvironmentVariable("TWITCH_IRC");
        if (string.IsNullOrEmpty(server)) server = "irc.chat.twitch.tv:6667";
        string nick = "justinfan" + new System.Random().Next(10000, 100000);
        TcpClient tcp = new TcpClient();
        client = tcp;
        string chan = channel;
        thread = new Thread(() => Run(tcp, server, chan, nick)) { IsBackground = true, Name = "TwitchIrc" };
        thread.Start();
    }

    private void Disconnect() {
        TcpClient tcp = client;
        client = null;
        if (tcp != null) tcp.Close();
        if (thread != null) {
            thread.Join(1000);
            thread = null;
        }
    }

    // Background thread: one connection, until the server closes it or Disconnect closes the socket.
    private void Run(TcpClient tcp, string server, string chan, string nick) {
        try {
            int colon = server.LastIndexOf(':');
            string host = colon < 0 ? server : server.Substring(0, colon);
            int port = colon < 0 ? 6667 : int.Parse(server.Substring(colon + 1));
            tcp.Connect(host, port);
            NetworkStream stream = tcp.GetStream();
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("PASS SCHMOOPIIE");
            writer.WriteLine("NICK " + nick);
            writer.WriteLine("JOIN #" + chan);
            QueueLog("TwitchIrc: connected to " + server + " #" + chan);
            string line;
            while (client == tcp && (line = reader.ReadLine()) != null) {
                if (line.StartsWith("@", StringComparison.Ordinal)) {
                    // IRCv3 tags come before the prefix
                    int space = line.IndexOf(' ');
                    line = space < 0 ? string.Empty : line.Substring(space + 1);
                }
                if (line.StartsWith("PING ", StringComparison.Ordinal)) {
                    writer.WriteLine("PONG" + line.Substring(4));
                } else {
                    HandleLine(line, chan);
                }
            }
            if (client == tcp) QueueLog("TwitchIrc: disconnected from " + server);
        } catch (Exception e) {
            if (client == tcp) QueueLog("TwitchIrc: " + e.Message);
        } finally {
            try { tcp.Close(); } catch (Exception) { }
        }
    }

    // ":nick!user@host PRIVMSG #channel :text" -> nick
    private void HandleLine(string line, string chan) {
        string[] parts = line.Split(new char[] { ' ' }, 4);
        if (parts.Length < 3 || !parts[0].StartsWith(":", StringComparison.Ordinal)) return;
        if (parts[1] == "NOTICE" && parts.Length == 4) {
            QueueLog("TwitchIrc: " + parts[3].TrimStart(':'));
            return;
        }
        if (parts[1] != "PRIVMSG" || !string.Equals(parts[2], "#" + chan, StringComparison.OrdinalIgnoreCase)) return;
        int bang = parts[0].IndexOf('!');
        string nick = bang < 0 ? parts[0].Substring(1) : parts[0].Substring(1, bang - 1);
        if (nick == string.Empty) return;
        lock (nameLock) {
            if (!usernames.Contains(nick)) usernames.Add(nick);
        }
    }

    private void QueueLog(string message) {
        lock (logLock) {
            logQueue.Enqueue(message);
        }
    }

    // The next chatter's name not yet given to a knight, or null when none is waiting.
    public static string TakeUsername() {
        lock (nameLock) {
            if (usernamesTaken >= usernames.Count) return null;
            return usernames[usernamesTaken++];
        }
    }
}
