// Stand-in for the Unity engine's Input and Screen: state set by the host through Engine.Set*.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public static class Input
	{
		static Vector3 mousePos;
		static bool mouseHeld, pendingDown, pendingUp, downThisFrame, upThisFrame;
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPendingDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Touch[] hostTouches = new Touch[0];
		static Touch[] frameTouches = new Touch[0];
		static bool touchesReported;
		internal static Vector3 acc = new Vector3(0f, 0f, -1f);

		public static bool multiTouchEnabled = true;

		internal static void Reset()
		{
			mousePos = Vector3.zero;
			mouseHeld = pendingDown = pendingUp = downThisFrame = upThisFrame = false;
			keysHeld.Clear(); keysPendingDown.Clear(); keysDown.Clear();
			hostTouches = frameTouches = new Touch[0];
			touchesReported = false;
			acc = new Vector3(0f, 0f, -1f);
			MouseEvents.Reset();
		}

		internal static void SetMouse(Vector3 pos, bool down)
		{
			mousePos = pos;
			if (down && !mouseHeld) pendingDown = true;
			if (!down && mouseHeld) pendingUp = true;
			mouseHeld = down;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && !keysHeld.Contains(key)) { keysPendingDown.Add(key); keysHeld.Add(key); }
			if (!down) keysHeld.Remove(key);
		}

		internal static void SetTouches(Touch[] touches)
		{
			hostTouches = touches ?? new Touch[0];
			touchesReported = false;
		}

		// Edges for this frame; a touch the host set is reported once as given, then Began turns
		// Stationary and Ended/Canceled ones go away.
		internal static void BeginFrame()
		{
			downThisFrame = pendingDown; upThisFrame = pendingUp;
			pendingDown = pendingUp = false;
			keysDown.Clear(); keysDown.UnionWith(keysPendingDown); keysPendingDown.Clear();
			if (touchesReported)
			{
				List<Touch> next = new List<Touch>();
				foreach (Touch t in hostTouches)
				{
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
					Touch n = t;
					n.phase = TouchPhase.Stationary;
					n.deltaPosition = Vector2.zero;
					next.Add(n);
				}
				hostTouches = next.ToArray();
			}
			frameTouches = hostTouches;
			touchesReported = true;
		}

		public static Vector3 mousePosition { get { return mousePos; } }
		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false here, unlike Unity, which
		/// reports the right and middle buttons too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && (mouseHeld || downThisFrame && !upThisFrame); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && downThisFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && upThisFrame; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Vector3 acceleration { get { return acc; } }
	}

	// OnMouseDown/Drag/Up/UpAsButton/Enter/Over/Exit for the collider under the mouse, through
	// the enabled cameras from the highest depth down (the first camera whose ray hits wins); only
	// while the button is down or just released (the host moves the mouse only then).
	internal static class MouseEvents
	{
		static GameObject pressed, over;

		internal static void Reset() { pressed = over = null; }

		internal static void Send()
		{
			if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && pressed == null && over == null) return;
			GameObject hit = null;
			Camera[] cams = Camera.allCameras;
			System.Array.Sort(cams, (a, b) => b.depth.CompareTo(a.depth));
			foreach (Camera cam in cams)
			{
				RaycastHit h;
				if (cam.gameObject.activeInHierarchy && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out h, Mathf.Infinity, cam.cullingMask & Physics.DefaultRaycastLayers))
				{
					hit = h.collider.gameObject;
					break;
				}
			}
			if (Input.GetMouseButtonDown(0))
			{
				pressed = hit;
				if (hit != null) hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			else if (pressed != null && !Input.GetMouseButton(0))
			{
				GameObject p = pressed;
				pressed = null;
				p.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				if (p == hit) p.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			}
			else if (pressed != null)
				pressed.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			if (over != hit)
			{
				if (over != null && !over.destroyed) over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				if (hit != null) hit.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
				over = hit;
			}
			if (hit != null) hit.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			// Once the button is up, the hovered object gets OnMouseExit in the frame it was
			// released, as if the pointer had left; Unity keeps it hovered until the pointer moves
			// off.
			if (!Input.GetMouseButton(0) && over != null)
			{
				if (!over.destroyed) over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				over = null;
			}
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1024 by 768 here, whatever the host does; Unity reports the real
		/// screen or window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}


	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation
	{
		Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4,
		AutoRotation = 5, Landscape = 3
	}
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
}
