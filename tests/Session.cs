using System;
using System.IO;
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

    /// <summary>Boots into the main menu and waits until the splash has gone.</summary>
    public static string ToMainMenu(Action prefs = null, string server = "http://127.0.0.1:9")
    {
        return Boot(0, prefs, server) + Do("wait 8");
    }
}
