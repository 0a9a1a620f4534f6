// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient; every request goes
// to ZENRATRA_SERVER's base address (the server stand-in's http://127.0.0.1:5123 when unset),
// keeping path, query and form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { fields.Add((fieldName, e.GetBytes(value ?? ""), null, null)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		internal string ContentType
		{
			get { return multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"; }
		}

		// A new table at each call, holding the content type.
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = ContentType;
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (!multipart)
				{
					StringBuilder sb = new StringBuilder();
					foreach (var f in fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(f.name)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)));
					}
					byte[] b = Encoding.UTF8.GetBytes(sb.ToString());
					ms.Write(b, 0, b.Length);
					return ms.ToArray();
				}
				foreach (var f in fields)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(boundary).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
					if (f.fileName != null) head.Append("; filename=\"").Append(f.fileName).Append('"');
					head.Append("\r\n");
					head.Append("Content-Type: ").Append(f.mime ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(f.data, 0, f.data.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string requestUrl;
		readonly Task task;
		volatile bool done;
		byte[] body = new byte[0];
		string err;
		Texture2D tex;

		public WWW(string url) : this(url, null, (IDictionary)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (IDictionary)null) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, (IDictionary)headers) { }

		WWW(string url, byte[] postData, IDictionary headers)
		{
			requestUrl = url;
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Redirect(url));
			}
			catch (Exception e)
			{
				err = e.Message;
				done = true;
				task = Task.CompletedTask;
				return;
			}
			string contentType = "application/x-www-form-urlencoded";
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string k = h.Key.ToString(), v = h.Value == null ? "" : h.Value.ToString();
					if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = v;
					else if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(k, v);
				}
			if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			task = Send(req);
		}

		static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("ZENRATRA_SERVER");
			if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:5123";
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return server.TrimEnd('/') + "/" + url.TrimStart('/');
			return server.TrimEnd('/') + u.PathAndQuery;
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				err = e is TaskCanceledException ? "Request timeout" : e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				done = true;
			}
		}

		public string url { get { return requestUrl; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here, unlike Unity, which reports fractional progress while downloading.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		public Texture2D texture
		{
			get
			{
				// The texture is made once and cached here, unlike Unity, which allocates a new
				// Texture2D at each read; a read before the request is done caches an empty 2×2
				// texture.
				if (tex == null)
				{
					tex = new Texture2D(2, 2);
					if (done) tex.LoadImage(body);
				}
				return tex;
			}
		}
		/// <summary>
		/// Gives a new empty clip at each read whatever was downloaded, unlike Unity, which decodes
		/// the downloaded audio.
		/// </summary>
		public AudioClip audioClip { get { return new AudioClip(); } }
		/// <summary>
		/// Does nothing here, whereas Unity's Dispose stops a request in progress and frees its
		/// data.
		/// </summary>
		public void Dispose() { }

		// Blocks until the request is done (for hosts and tests).
		internal void Wait() { try { task.Wait(); } catch { } }
	}
}
