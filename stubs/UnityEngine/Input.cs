// Stand-in for UnityEngine (the Unity engine): Input, KeyCode, Touch, TouchPhase. The driver calls PressKey/Touch for the next frame.
// The left mouse button is down while there are touches: pressed on the first such frame, released on the frame after the last.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_nextKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static readonly List<Touch> s_nextTouches = new List<Touch>();
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_nextMouse, s_mouse;
		static bool s_held, s_wasHeld;

		// the driver: the key is down during the next frame only
		public static void PressKey(KeyCode key) => s_nextKeys.Add(key);

		// the driver: one touch (and left mouse press) at screen point (x, y) during the next frame only
		public static void Touch(float x, float y)
		{
			s_nextTouches.Add(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Began });
			s_nextMouse = new Vector3(x, y, 0);
		}

		internal static void BeginFrame()
		{
			s_keys.Clear();
			s_keys.UnionWith(s_nextKeys);
			s_nextKeys.Clear();
			s_touches = s_nextTouches.ToArray();
			s_nextTouches.Clear();
			if (s_touches.Length > 0) s_mouse = s_nextMouse;
			s_wasHeld = s_held;
			s_held = s_touches.Length > 0;
		}

		internal static void EndFrame()
		{
			s_keys.Clear();
			s_touches = new Touch[0];
		}

		internal static void Reset()
		{
			s_nextKeys.Clear();
			s_nextTouches.Clear();
			EndFrame();
			s_mouse = s_nextMouse = Vector3.zero;
			s_held = s_wasHeld = false;
		}

		public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key);
		public static bool GetMouseButtonDown(int button) => button == 0 && s_held && !s_wasHeld;
		public static bool GetMouseButton(int button) => button == 0 && s_held;
		public static bool GetMouseButtonUp(int button) => button == 0 && !s_held && s_wasHeld;
		public static Vector3 mousePosition => s_mouse;
		public static float GetAxis(string axisName) => 0f;
		public static int touchCount => s_touches.Length;
		public static Touch GetTouch(int index) => s_touches[index];
		public static Touch[] touches => (Touch[])s_touches.Clone();
	}

	// the keys the game reads
	public enum KeyCode
	{
		Return = 13, Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53,
		E = 101, Q = 113, R = 114, T = 116, W = 119, KeypadEnter = 271, UpArrow = 273, DownArrow = 274
	}
}
