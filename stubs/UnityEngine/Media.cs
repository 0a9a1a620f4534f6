// Stand-in for the Unity engine's audio, animation, particles, cameras, lights, renderers, materials,
// shaders, meshes and textures: they keep the values set on them and report their state, drawing nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		internal bool playing, paused;
		internal float startedAt, pausedAt;
		internal int oneShots;
		internal float oneShotsUntil;

		void Awake()
		{
			if (playOnAwake && clip != null) Play();
		}

		float Length { get { return clip == null ? 0f : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)); } }

		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (loop) return true;
				if (Time.time - startedAt < Length) return true;
				playing = false;
				return false;
			}
		}
		public float time
		{
			get { return !playing ? 0f : paused ? pausedAt : (Time.time - startedAt) % Mathf.Max(Length, 1E-06f); }
			set { startedAt = Time.time - value; }
		}
		public void Play() { if (clip == null) return; playing = true; paused = false; startedAt = Time.time; }
		/// <summary>
		/// The delay argument is ignored and the clip starts at once, whereas Unity waits that many
		/// samples at a 44.1 kHz reference rate before starting playback.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		/// <summary>
		/// Unity mixes the clip in over whatever is already playing at the given volume scale; this
		/// stub ignores volumeScale and only counts the call and extends the time until which
		/// one-shots count as sounding.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c == null) return;
			oneShots++;
			oneShotsUntil = Mathf.Max(oneShotsUntil, Time.time + c.length);
		}
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time - startedAt; } }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object
	{
		public float length = 0.5f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal Animation owner;
		internal string stateName;
		internal bool playing;
		internal float startedAt;
		public AnimationClip clip;
		public float speed = 1f;
		public float weight = 1f;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public string name { get { return stateName; } set { stateName = value; } }
		public float length { get { return clip != null ? clip.length : 0.5f; } }
		public float time
		{
			get { return playing ? (Time.time - startedAt) * speed : 0f; }
			set { startedAt = Time.time - (speed != 0f ? value / speed : 0f); }
		}
		internal bool IsPlaying()
		{
			if (!playing) return false;
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			if (speed == 0f || Mathf.Abs(time) < length) return true;
			playing = false;
			enabled = false;
			return false;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		internal List<AnimationState> states = new List<AnimationState>();

		void Awake()
		{
			if (playAutomatically && clip != null) Play();
		}

		AnimationState State(string name, bool create)
		{
			foreach (AnimationState s in states)
				if (s.stateName == name) return s;
			if (!create) return null;
			AnimationState st = new AnimationState { owner = this, stateName = name, clip = new AnimationClip { name = name } };
			states.Add(st);
			return st;
		}

		internal override void AfterClone()
		{
			AnimationState[] old = states.ToArray();
			states = new List<AnimationState>();
			foreach (AnimationState s in old)
				states.Add(new AnimationState { owner = this, stateName = s.stateName, clip = s.clip, speed = s.speed, weight = s.weight, layer = s.layer, wrapMode = s.wrapMode, blendMode = s.blendMode });
		}

		/// <summary>
		/// An unknown name creates and stores a new state here, whereas Unity's indexer returns
		/// null for a name with no clip.
		/// </summary>
		public AnimationState this[string name] { get { return State(name, true); } }
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states) if (s.IsPlaying()) return true;
				return false;
			}
		}
		public bool IsPlaying(string name)
		{
			AnimationState s = State(name, false);
			return s != null && s.IsPlaying();
		}
		public bool Play() { return Play(clip != null ? clip.name : "default", PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// Every state is stopped whatever the mode or layer, whereas Unity's StopSameLayer leaves
		/// other layers running. A name without a clip still gets a fresh state and true, where
		/// Unity returns false.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			foreach (AnimationState s in states) { s.playing = false; s.enabled = false; }
			AnimationState st = State(animation, true);
			st.playing = true;
			st.enabled = true;
			st.startedAt = Time.time;
			return true;
		}
		/// <summary>
		/// Unity blends over fadeLength and honours the mode; each CrossFade overload here just
		/// calls Play, ignoring both.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		/// <summary>
		/// Unity's Blend fades the animation's weight in without stopping the others; here it stops
		/// every other state like Play does.
		/// </summary>
		public void Blend(string animation) { Play(animation); }
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.enabled = false; } }
		public void Stop(string name) { AnimationState s = State(name, false); if (s != null) { s.playing = false; s.enabled = false; } }
		public AnimationClip GetClip(string name) { AnimationState s = State(name, false); return s != null ? s.clip : null; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float duration = 5f;
		public float playbackSpeed = 1f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float time;
		internal bool playing, paused;
		internal float startedAt;

		void Awake()
		{
			if (playOnAwake) Play();
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (loop || Time.time - startedAt < duration + startLifetime) return true;
				playing = false;
				return false;
			}
		}
		public bool isPaused { get { return paused; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playing = true; paused = false; startedAt = Time.time;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			playing = false; paused = false;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
		}
		public void Pause() { paused = true; }
		/// <summary>
		/// withChildren is ignored, so child systems keep playing, unlike Unity, which also pauses
		/// the children when it is true.
		/// </summary>
		public void Pause(bool withChildren) { paused = true; }
		IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) yield return p;
		}
	}


	public class Light : Behaviour
	{
		public Color color = Color.white;
		public LightType type = LightType.Point;
		public int cullingMask = -1;
	}
	public enum LightType { Spot, Directional, Point, Area }


	public class Camera : Behaviour
	{
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Runtime.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in Runtime.FindObjects(typeof(Camera), false))
					if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		// Plain orthographic mapping about the camera's position, looking down +z.
		float HalfHeight { get { return orthographic ? orthographicSize : orthographicSize; } }

		/// <summary>
		/// The mapping is always orthographic, even when orthographic is false, whereas Unity
		/// projects through the perspective frustum for a perspective camera.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			Vector3 s = transform.lossyScale;
			local = Vector3.Scale(local, s);
			float hh = HalfHeight, hw = hh * aspect;
			return new Vector3(local.x / (2f * hw) + 0.5f, local.y / (2f * hh) + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight, hw = hh * aspect;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, v.z);
			Vector3 s = transform.lossyScale;
			local = new Vector3(s.x != 0f ? local.x / s.x : 0f, s.y != 0f ? local.y / s.y : 0f, s.z != 0f ? local.z / s.z : 0f);
			return transform.TransformPoint(local);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return ViewportToWorldPoint(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z));
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, transform.forward);
		}
	}

	public class Renderer : Component
	{
		internal bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		Material[] mats;
		MaterialPropertyBlock block;

		Material[] Mats
		{
			get
			{
				if (mats == null || mats.Length == 0) mats = new[] { new Material((Shader)null) { name = "Default-Diffuse" } };
				return mats;
			}
		}
		public Material material
		{
			get { return Mats[0]; }
			set { if (mats == null || mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		/// <summary>
		/// Unity's material getter hands back a per-renderer copy and sharedMaterial the shared
		/// asset; here both read and write the same array slot.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];
		internal float startWidth = 1f, endWidth = 1f;
		public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class MeshFilter : Component
	{
		Mesh m;
		public Mesh mesh
		{
			get { if (m == null) m = new Mesh(); return m; }
			set { m = value; }
		}
		/// <summary>
		/// With no mesh set, the getter builds and keeps a new empty Mesh, whereas Unity's
		/// sharedMesh gives null.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { m = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>
		/// Every name yields a new shader here, whereas Unity's Find returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; }
			return id;
		}
		internal static string NameOf(int id)
		{
			foreach (var kv in ids) if (kv.Value == id) return kv.Key;
			return "#" + id;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
			name = source.name;
		}
		public Material(string contents) { shader = new Shader { name = contents }; }

		T Get<T>(string name, T def) { return props.TryGetValue(name, out object v) && v is T t ? t : def; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public void SetColor(string name, Color c) { props[name] = c; }
		public void SetColor(int id, Color c) { SetColor(Shader.NameOf(id), c); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
		public void SetFloat(string name, float v) { props[name] = v; }
		public void SetFloat(int id, float v) { SetFloat(Shader.NameOf(id), v); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
		public void SetInt(string name, int v) { props[name] = (float)v; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 v) { props[name] = v; }
		public void SetVector(int id, Vector4 v) { SetVector(Shader.NameOf(id), v); }
		public void SetTexture(string name, Texture t) { props[name] = t; }
		public void SetTexture(int id, Texture t) { SetTexture(Shader.NameOf(id), t); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 o) { props[name + "_ST_offset"] = o; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
	}

	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetFloat(int id, float value) { values[Shader.NameOf(id)] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
		public void SetColor(int id, Color value) { values[Shader.NameOf(id)] = value; }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public float GetFloat(string name) { return values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void Clear() { values.Clear(); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public TextureWrapMode wrapMode;
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
		public bool Create() { return true; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.ARGB32;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height; this.format = format;
			pixels = new Color[Math.Max(0, width * height)];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c;
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color[width * height]; return true; }
		// The screen holds nothing drawn: the pixels read are blank (black, opaque).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }
		/// <summary>
		/// Unity also decodes JPG data and the real pixels; here anything that fails the PNG check
		/// returns false.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			// width and height from a PNG header; the pixels stay blank
			if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				int nw = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				int nh = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				Resize(nw, nh);
				return true;
			}
			return false;
		}

		// A real PNG (RGBA, 8 bits) of the texture's pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			Be(ihdr, 0, w); Be(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6; ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4]; Be(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Array.Copy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			byte[] crc = new byte[4]; Be(crc, 0, (int)Crc(td));
			s.Write(crc, 0, 4);
		}
		static uint[] crcTable;
		static uint Crc(byte[] data)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			uint r = 0xFFFFFFFFu;
			foreach (byte b in data) r = crcTable[(r ^ b) & 0xFF] ^ (r >> 8);
			return r ^ 0xFFFFFFFFu;
		}
	}
}
