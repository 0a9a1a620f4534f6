using System;
using System.IO;
using Xunit;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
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

/// <summary>The server stand-in (stubs/Server) as its own process, keeping its data in a temp folder.</summary>
public sealed class StandInServer : IDisposable
{
	public readonly string Url;
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "zt-server-" + Guid.NewGuid().ToString("N"));
	readonly Process process;

	public StandInServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;

		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
		psi.ArgumentList.Add(port.ToString());
		psi.ArgumentList.Add(Folder);
		ManualResetEventSlim listening = new ManualResetEventSlim();
		process = new Process { StartInfo = psi };
		process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) listening.Set(); };
		process.Start();
		process.BeginOutputReadLine();
		Assert.True(listening.Wait(TimeSpan.FromSeconds(20)), "server stand-in did not start");
	}

	public string Read(string relative)
	{
		string file = Path.Combine(Folder, relative);
		return File.Exists(file) ? File.ReadAllText(file) : null;
	}

	public void Write(string relative, string text)
	{
		string file = Path.Combine(Folder, relative);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	public void Dispose()
	{
		try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
	}
}
