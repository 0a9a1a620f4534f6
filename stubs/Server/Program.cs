// Stands in for the game's servers: user sync, friends, requests, levels and revenue endpoints, keeping what it is sent in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

static partial class Program
{
	static string root;

	static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: Server <port> <dataFolder>");
			return 2;
		}
		root = Path.GetFullPath(args[1]);
		Directory.CreateDirectory(root);

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
		listener.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/ data " + root);

		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			int status = 200;
			string answer, log;
			try
			{
				Dictionary<string, byte[]> form = ReadForm(ctx.Request);
				answer = Handle(ctx.Request.Url.AbsolutePath, form, out log);
				if (answer == null)
				{
					status = 404;
					answer = "Error: unknown request";
				}
			}
			catch (Exception e)
			{
				status = 500;
				answer = "Error: " + e.Message;
				log = ctx.Request.Url.AbsolutePath + " failed: " + e.Message;
			}
			Console.WriteLine(log + " -> " + (status == 200 ? Short(answer) : status + " " + answer));

			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	static string Handle(string path, Dictionary<string, byte[]> form, out string log)
	{
		if (form.ContainsKey("cmd"))
			return Command(form, out log);

		string page = path.Substring(path.LastIndexOf('/') + 1);
		switch (page)
		{
			case "revrec3.php":
			case "gamecurrency_validator.php":
				return Revenue(page, form, out log);
		}
		log = path;
		return null;
	}

	// ServerCommunication's commands (user server and level server alike)
	static string Command(Dictionary<string, byte[]> form, out string log)
	{
		string cmd = Field(form, "cmd");
		string uId = Field(form, "uId");
		log = cmd + " uId=" + uId;
		switch (cmd)
		{
			case "1001":
			{
				string file = Data("users", uId + ".json");
				return File.Exists(file) ? File.ReadAllText(file) : "{}";
			}
			case "1002":
			{
				string uD = Field(form, "uD");
				if (string.IsNullOrEmpty(uD))
					return "Error: no user data";
				uId = (string)JsonNode.Parse(uD)["uId"];
				log = cmd + " uId=" + uId;
				File.WriteAllText(Data("users", uId + ".json"), uD);
				return "ok";
			}
			case "1003":
			{
				List<string> users = new List<string>();
				JsonArray fIds = JsonNode.Parse(Field(form, "fIds") ?? "[]").AsArray();
				foreach (JsonNode fId in fIds)
				{
					string file = Data("users", (string)fId + ".json");
					if (File.Exists(file))
						users.Add(File.ReadAllText(file));
				}
				log = cmd + " fIds=" + fIds.Count + " found=" + users.Count;
				return "[" + string.Join(",", users) + "]";
			}
			case "1004":
			{
				JsonArray fIds = JsonNode.Parse(Field(form, "fIds") ?? "[]").AsArray();
				foreach (JsonNode fId in fIds)
				{
					JsonArray requests = Requests((string)fId);
					requests.Add(new JsonObject { ["iId"] = Field(form, "iId"), ["iT"] = Field(form, "iT"), ["sId"] = uId });
					File.WriteAllText(Data("requests", (string)fId + ".json"), requests.ToJsonString());
				}
				log += " to=" + fIds.ToJsonString() + " iId=" + Field(form, "iId") + " iT=" + Field(form, "iT");
				return "ok";
			}
			case "3001":
			{
				int id = int.Parse(Field(form, "levelId"));
				if (id < 0)
					id = LevelIds().DefaultIfEmpty(0).Max() + 1;
				File.WriteAllText(Data("levels", id + ".meta"), Field(form, "meta"));
				File.WriteAllText(Data("levels", id + ".data"), Field(form, "data"));
				log = cmd + " levelId=" + Field(form, "levelId");
				return id.ToString();
			}
			case "3002":
			{
				List<string> parts = new List<string>();
				foreach (int id in LevelIds().OrderBy(i => i))
				{
					parts.Add(File.ReadAllText(Data("levels", id + ".meta")));
					parts.Add(File.ReadAllText(Data("levels", id + ".data")));
					parts.Add(id.ToString());
				}
				log = cmd + " levels=" + parts.Count / 3;
				return string.Join(";", parts);
			}
		}
		return "Error: unknown cmd " + cmd;
	}

	static JsonArray Requests(string uId)
	{
		string file = Data("requests", uId + ".json");
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray();
	}

	static IEnumerable<int> LevelIds()
	{
		foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Data("levels", "x")), "*.meta"))
		{
			int id;
			if (int.TryParse(Path.GetFileNameWithoutExtension(file), out id))
				yield return id;
		}
	}

	// RevRec: purchase and item telemetry; kept one line each in revenue.txt
	static string Revenue(string page, Dictionary<string, byte[]> form, out string log)
	{
		string data = Decrypt(Field(form, "data"));
		File.AppendAllText(Data(null, "revenue.txt"), page + " " + data + "\n");
		log = page + " " + Short(data);
		return "ok";
	}

	static string Data(string folder, string name)
	{
		string dir = folder == null ? root : Path.Combine(root, folder);
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, Path.GetFileName(name));
	}

	static string Field(Dictionary<string, byte[]> form, string name)
	{
		byte[] value;
		return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : null;
	}

	static string Short(string s)
	{
		return s.Length <= 80 ? s : s.Substring(0, 77) + "...";
	}

	// The form as WWWForm posts it (url-encoded).
	static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
	{
		string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split('=', 2);
			form[Unescape(kv[0])] = Encoding.UTF8.GetBytes(kv.Length > 1 ? Unescape(kv[1]) : "");
		}
		return form;
	}

	static string Unescape(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
