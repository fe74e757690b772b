// Stand-in for UnityEngine (the Unity engine): Input, KeyCode, Touch, TouchPhase. The driver calls PressKey/Touch for the next frame.
// The left mouse button is down while there are touches: pressed on the first such frame, released on the frame after the last.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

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
		public static bool GetKey(KeyCode key) => s_keys.Contains(key);
		public static bool GetMouseButtonDown(int button) => button == 0 && s_held && !s_wasHeld;
		public static bool GetMouseButton(int button) => button == 0 && s_held;
		public static bool GetMouseButtonUp(int button) => button == 0 && !s_held && s_wasHeld;
		public static Vector3 mousePosition => s_mouse;
		public static float GetAxis(string axisName) => 0f;
		public static int touchCount => s_touches.Length;
		public static Touch GetTouch(int index) => s_touches[index];
		public static Touch[] touches => (Touch[])s_touches.Clone();
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Menu = 319
	}
}
