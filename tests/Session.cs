using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Start;
using UnityEngine;

/// <summary>
/// Boots the game through the start's scenes with a fresh PlayerPrefs folder and runs console
/// commands as a player would.
/// </summary>
static class Session
{
    public static string PrefsDir;

    /// <summary>Starts the program at a scene; `prefs` may write saved state before the boot.</summary>
    public static string Boot(int scene = 0, Action prefs = null, string server = "http://127.0.0.1:9")
    {
        PrefsDir = Path.Combine(Path.GetTempPath(), "zt-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PrefsDir);
        Environment.SetEnvironmentVariable("ZENRATRA_PREFS", PrefsDir);
        Environment.SetEnvironmentVariable("ZENRATRA_SERVER", server);
        Engine.Reset();
        if (prefs != null) { prefs(); PlayerPrefs.Save(); Engine.Reset(); }
        var sw = new StringWriter();
        TextWriter saved = Console.Out;
        Console.SetOut(sw);
        try { Host.Boot(scene); } finally { Console.SetOut(saved); }
        return sw.ToString();
    }

    /// <summary>Runs each command line and returns all that was printed.</summary>
    public static string Do(params string[] lines)
    {
        var sb = new StringBuilder();
        foreach (string line in lines)
            sb.Append(Host.Command(line));
        return sb.ToString();
    }

    /// <summary>
    /// Starts the server stand-in (stubs/Server) on a free loopback port with a fresh data folder,
    /// on a background thread, and returns its base URL (for Boot's `server`).
    /// </summary>
    public static string StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string data = Path.Combine(Path.GetTempPath(), "zt-server-" + Guid.NewGuid().ToString("N"));
        MethodInfo main = Assembly.Load("Server").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        var thread = new System.Threading.Thread(() => main.Invoke(null, new object[] { new[] { port.ToString(), data } })) { IsBackground = true };
        thread.Start();
        string url = "http://127.0.0.1:" + port;
        for (int i = 0; i < 100; i++)
        {
            try { using (var c = new TcpClient("127.0.0.1", port)) return url; }
            catch (SocketException) { System.Threading.Thread.Sleep(20); }
        }
        return url;
    }

    /// <summary>Boots into the main menu and waits until the splash has gone.</summary>
    public static string ToMainMenu(Action prefs = null, string server = "http://127.0.0.1:9")
    {
        return Boot(0, prefs, server) + Do("wait 8");
    }
}
