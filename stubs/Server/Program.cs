// Stands in for the game's servers: user sync, friends, requests, pictures, levels, revenue and gift endpoints, keeping what it is sent in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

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
			case "google_validation.php":
				return Revenue(page, form, out log);
			case "gift.php":
				return Gift(form, out log);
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
			case "1005":
				return Requests(uId).ToJsonString();
			case "1006":
			{
				JsonArray requests = Requests(uId);
				JsonNode match = requests.FirstOrDefault(r => (string)r["sId"] == Field(form, "fId") && (string)r["iId"] == Field(form, "iId") && (string)r["iT"] == Field(form, "iT"));
				if (match != null)
					requests.Remove(match);
				File.WriteAllText(Data("requests", uId + ".json"), requests.ToJsonString());
				log += " fId=" + Field(form, "fId") + " iId=" + Field(form, "iId") + " iT=" + Field(form, "iT") + (match != null ? " deleted" : " none");
				return "ok";
			}
			case "2001":
			{
				if (!form.ContainsKey("picture"))
					return "Error: no picture";
				File.WriteAllBytes(Data("pictures", Field(form, "picname")), form["picture"]);
				log = cmd + " picname=" + Field(form, "picname") + " bytes=" + form["picture"].Length;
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
		string data = Field(form, "data");
		if (page != "google_validation.php")
			data = Decrypt(data);
		string line = page + " " + data;
		if (page == "google_validation.php")
			line += " purchaseid=" + Field(form, "purchaseid") + " signature=" + Field(form, "signature") + " purchasedata=" + Field(form, "purchasedata");
		File.AppendAllText(Data(null, "revenue.txt"), line + "\n");
		log = page + " " + Short(data);
		return "ok";
	}

	// QuavilorGift: install, check and redeem per device; the answer is encrypted JSON
	static string Gift(Dictionary<string, byte[]> form, out string log)
	{
		JsonNode request = JsonNode.Parse(Decrypt(Field(form, "data")));
		string op = (string)request["operation"];
		string deviceId = (string)request["deviceId"];
		string file = Data("gifts", deviceId + ".json");
		JsonObject state = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject { ["isAvailable"] = true, ["isInstalled"] = false, ["isRedeemed"] = false };
		if (op == "install")
			state["isInstalled"] = true;
		else if (op == "redeem")
			state["isRedeemed"] = true;
		File.WriteAllText(file, state.ToJsonString());
		log = "gift " + op + " deviceId=" + deviceId + " " + state.ToJsonString();
		return Encrypt(state.ToJsonString());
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

	// The form as WWWForm posts it: multipart/form-data (boundary from the header, or from the body's
	// first line when the caller sent form.data with headers of its own) or url-encoded.
	static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
	{
		MemoryStream ms = new MemoryStream();
		request.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();

		string boundary = null;
		string type = request.ContentType ?? "";
		int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (b >= 0)
			boundary = type.Substring(b + 9).Split(';')[0].Trim(' ', '"');
		else if (body.Length > 2 && body[0] == '-' && body[1] == '-')
			boundary = Encoding.ASCII.GetString(body, 2, Find(body, "\r\n", 0) - 2);

		if (boundary == null)
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=', 2);
				form[Unescape(kv[0])] = Encoding.UTF8.GetBytes(kv.Length > 1 ? Unescape(kv[1]) : "");
			}
			return form;
		}

		string delimiter = "--" + boundary;
		int pos = Find(body, delimiter, 0);
		while (pos >= 0)
		{
			int start = pos + delimiter.Length;
			if (start + 1 >= body.Length || (body[start] == '-' && body[start + 1] == '-'))
				break;
			start += 2;
			int next = Find(body, "\r\n" + delimiter, start);
			int headEnd = Find(body, "\r\n\r\n", start);
			if (next < 0 || headEnd < 0)
				break;
			string head = Encoding.UTF8.GetString(body, start, headEnd - start);
			Match name = Regex.Match(head, "[;\\s]name=\"([^\"]*)\"");
			if (name.Success)
				form[name.Groups[1].Value] = body[(headEnd + 4)..next];
			pos = next + 2;
		}
		return form;
	}

	static string Unescape(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	static int Find(byte[] data, string pattern, int from)
	{
		int i = data.AsSpan(from).IndexOf(Encoding.ASCII.GetBytes(pattern));
		return i < 0 ? -1 : from + i;
	}
}
