// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity 4.x API, real KeyCode values).
// The host sets the state through EngineHost before a frame; Down/Up flags last that one frame. As on
// a device (Input.simulateMouseWithTouches), finger 0 also moves and presses mouse button 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Unity's Touch also has members such as deltaTime and tapCount; this stub has only fingerId,
	/// position, deltaPosition and phase.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		/// <summary>Screen pixels, bottom-left origin.</summary>
		public Vector2 position { get; set; }
		/// <summary>Movement since the last frame.</summary>
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> held_ = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down_ = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> up_ = new HashSet<KeyCode>();
		private static readonly List<Touch> touches_ = new List<Touch>();
		private static readonly bool[] mouseHeld_ = new bool[3], mouseDown_ = new bool[3], mouseUp_ = new bool[3];
		private static Vector3 mousePosition_;

		public static bool GetKey(KeyCode key) { return held_.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down_.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up_.Contains(key); }

		/// <summary>
		/// Only button 0 is ever pressed here, by the host or by finger 0, so buttons 1 and 2
		/// always read false, unlike Unity, where they follow the real mouse.
		/// </summary>
		public static bool GetMouseButton(int button) { return mouseHeld_[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown_[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp_[button]; }

		/// <summary>Screen pixels, bottom-left origin.</summary>
		public static Vector3 mousePosition
		{
			get { return mousePosition_; }
		}

		public static int touchCount
		{
			get { return touches_.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touches_[index];
		}

		// ---- set by EngineHost ----

		internal static void setKey(KeyCode key, bool down)
		{
			if (down && held_.Add(key))
			{
				down_.Add(key);
			}
			else if (!down && held_.Remove(key))
			{
				up_.Add(key);
			}
		}

		internal static void setMouse(float x, float y, bool pressed)
		{
			mousePosition_ = new Vector3(x, y, 0);
			if (pressed != mouseHeld_[0])
			{
				mouseHeld_[0] = pressed;
				if (pressed)
				{
					mouseDown_[0] = true;
				}
				else
				{
					mouseUp_[0] = true;
				}
			}
		}

		internal static void touchDown(int fingerId, Vector2 position)
		{
			touches_.RemoveAll(t => t.fingerId == fingerId);
			touches_.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
			if (fingerId == 0)
			{
				setMouse(position.x, position.y, true);
			}
		}

		/// <summary>Moves (or lifts, phase Ended) a finger that is down; position null keeps it where it is.</summary>
		internal static void touchMove(int fingerId, Vector2? position, TouchPhase phase)
		{
			int i = touches_.FindIndex(t => t.fingerId == fingerId);
			if (i < 0)
			{
				return;
			}
			Touch touch = touches_[i];
			Vector2 to = position ?? touch.position;
			touch.deltaPosition += to - touch.position;
			touch.position = to;
			if (touch.phase != TouchPhase.Began || phase == TouchPhase.Ended)
			{
				touch.phase = phase;
			}
			touches_[i] = touch;
			if (fingerId == 0)
			{
				setMouse(to.x, to.y, phase != TouchPhase.Ended);
			}
		}

		internal static void setTouches(Touch[] touches)
		{
			touches_.Clear();
			touches_.AddRange(touches);
		}

		/// <summary>Ends a frame: lifted fingers go, the others become stationary; Down/Up flags clear.</summary>
		internal static void endFrame()
		{
			down_.Clear();
			up_.Clear();
			Array.Clear(mouseDown_);
			Array.Clear(mouseUp_);
			touches_.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touches_.Count; ++i)
			{
				Touch t = touches_[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touches_[i] = t;
			}
		}

		internal static void clear()
		{
			held_.Clear();
			endFrame();
			touches_.Clear();
			Array.Clear(mouseHeld_);
			mousePosition_ = Vector3.zero;
		}
	}

	/// <summary>
	/// Only a subset of Unity's KeyCode members is defined here; the values given are Unity's own.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Hash = 35,
		Asterisk = 42,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319
	}
}
