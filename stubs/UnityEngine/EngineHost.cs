// Stand-in for the Unity player loop (not a Unity type): the host drives the engine stand-in through
// this class. It keeps the live objects, runs one frame at a time (Start, Update, coroutines, OnGUI,
// then destruction, like Unity's loop), holds the screen size, folders, log, input and the queued
// answers for native dialogs and text input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Folder that Resources.Load reads (Unity's Assets/Resources).</summary>
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Folder returned by Application.persistentDataPath.</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-" + Environment.ProcessId);
		/// <summary>Where Debug.Log and the plug-in stand-ins print.</summary>
		public static Action<string> Log { get; set; } = Console.WriteLine;
		/// <summary>Platform reported by Application.platform.</summary>
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;

		public static bool QuitRequested { get; internal set; }
		public static string LastOpenedUrl { get; internal set; }
		public static int VibrateCount { get; internal set; }
		/// <summary>Exceptions thrown by Unity messages and coroutines (logged and skipped, as Unity does).</summary>
		public static int ExceptionCount { get; internal set; }
		/// <summary>Frames run so far (Time.frameCount of the next frame).</summary>
		public static int FrameCount { get; private set; }

		internal static int screenWidth_ = 480, screenHeight_ = 800;
		internal static float time_, deltaTime_;
		internal static Stopwatch clock_ = Stopwatch.StartNew();
		internal static bool inGUI_;

		private static readonly List<GameObject> gameObjects_ = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
		internal static readonly List<Camera> cameras_ = new List<Camera>();
		private static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
		private static readonly List<Object> pendingDestroy_ = new List<Object>();
		private static readonly List<Action> nextFrame_ = new List<Action>();
		private static readonly ConcurrentQueue<string> answers_ = new ConcurrentQueue<string>();
		private static readonly ConcurrentQueue<string> texts_ = new ConcurrentQueue<string>();

		public static void SetScreenSize(int width, int height)
		{
			screenWidth_ = width;
			screenHeight_ = height;
		}

		/// <summary>Queues the answer of the next native dialog: "yes", "no", "ok" or "cancel".</summary>
		public static void QueueAnswer(string answer)
		{
			answers_.Enqueue(answer);
		}

		/// <summary>Queues the text of the next native text input; null cancels that input.</summary>
		public static void QueueText(string text)
		{
			texts_.Enqueue(text);
		}

		// ---- input (screen coordinates with a TOP-LEFT origin; Unity's Input reports bottom-left) ----

		public static void SetKey(KeyCode key, bool down)
		{
			Input.setKey(key, down);
		}

		public static void SetMouse(float x, float y, bool pressed)
		{
			Input.setMouse(x, screenHeight_ - y, pressed);
		}

		public static void TouchDown(float x, float y, int fingerId = 0)
		{
			Input.touchDown(fingerId, new Vector2(x, screenHeight_ - y));
		}

		public static void TouchMove(float x, float y, int fingerId = 0)
		{
			Input.touchMove(fingerId, new Vector2(x, screenHeight_ - y), TouchPhase.Moved);
		}

		public static void TouchUp(float x, float y, int fingerId = 0)
		{
			Input.touchMove(fingerId, new Vector2(x, screenHeight_ - y), TouchPhase.Ended);
		}

		/// <summary>Lifts the finger where it is.</summary>
		public static void TouchUp(int fingerId = 0)
		{
			Input.touchMove(fingerId, null, TouchPhase.Ended);
		}

		/// <summary>Replaces this frame's touches with raw Unity touches (bottom-left origin).</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.setTouches(touches);
		}

		// ---- frames ----

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; ++i)
			{
				RunFrame();
			}
		}

		public static void RunFrame()
		{
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 20;
			deltaTime_ = 1f / fps;
			if (FrameCount > 0)
			{
				time_ += deltaTime_;
			}

			List<Action> calls = new List<Action>(nextFrame_);
			nextFrame_.Clear();
			foreach (Action a in calls)
			{
				guard(a);
			}

			// Start once, in creation order; components created by a Start get theirs in the same pass.
			for (int i = 0; i < behaviours_.Count; ++i)
			{
				MonoBehaviour b = behaviours_[i];
				if (!b.started_ && !b.destroyed_ && b.enabled)
				{
					b.started_ = true;
					call(b.messages_.start);
				}
			}
			foreach (MonoBehaviour b in behaviours_.ToArray())
			{
				if (b.started_ && !b.destroyed_ && b.enabled)
				{
					call(b.messages_.update);
				}
			}
			foreach (Coroutine c in coroutines_.ToArray())
			{
				if (c.owner_.destroyed_)
				{
					c.done_ = true;
				}
				else if (c.stepFrame_ != FrameCount && c.ready())
				{
					c.step();
				}
			}
			coroutines_.RemoveAll(c => c.done_);
			destroyPending();

			GUI.beginFrame();
			inGUI_ = true;
			foreach (MonoBehaviour b in behaviours_.ToArray())
			{
				if (b.started_ && !b.destroyed_ && b.enabled)
				{
					call(b.messages_.onGUI);
				}
			}
			inGUI_ = false;
			GUI.endFrame();
			destroyPending();

			Input.endFrame();
			++FrameCount;
		}

		/// <summary>Destroys every object and clears all per-run state (screen size, folders and log stay).</summary>
		public static void Reset()
		{
			foreach (MonoBehaviour b in behaviours_.ToArray())
			{
				if (!b.destroyed_)
				{
					call(b.messages_.onDestroy);
				}
			}
			foreach (GameObject go in gameObjects_.ToArray())
			{
				destroyGameObject(go);
			}
			gameObjects_.Clear();
			behaviours_.Clear();
			cameras_.Clear();
			coroutines_.Clear();
			pendingDestroy_.Clear();
			nextFrame_.Clear();
			answers_.Clear();
			texts_.Clear();
			Input.clear();
			GUI.clear();
			Resources.clear();
			PlayerPrefs.clear();
			Application.targetFrameRate = -1;
			QualitySettings.vSyncCount = 1;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			QuitRequested = false;
			LastOpenedUrl = null;
			VibrateCount = 0;
			ExceptionCount = 0;
			FrameCount = 0;
			time_ = 0;
			deltaTime_ = 0;
			clock_.Restart();
		}

		/// <summary>The label and box texts of the last completed frame, as CaptureScreenshot writes them.</summary>
		public static string LastFrameText()
		{
			return GUI.frameText();
		}

		// ---- used by the stand-in ----

		internal static void print(string line)
		{
			Action<string> log = Log;
			if (log != null)
			{
				log(line);
			}
		}

		internal static void register(GameObject go)
		{
			gameObjects_.Add(go);
		}

		internal static void register(MonoBehaviour b)
		{
			behaviours_.Add(b);
		}

		internal static void register(Coroutine c)
		{
			coroutines_.Add(c);
		}

		internal static void destroyLater(Object obj)
		{
			if (!pendingDestroy_.Contains(obj))
			{
				pendingDestroy_.Add(obj);
			}
		}

		internal static void invokeNextFrame(Action action)
		{
			nextFrame_.Add(action);
		}

		/// <summary>Next queued dialog answer in lower case; an "ok" is only taken by one-button dialogs.</summary>
		internal static string nextAnswer(bool oneButton)
		{
			string answer;
			if (oneButton)
			{
				if (answers_.TryPeek(out answer) && answer != null && answer.Trim().ToLowerInvariant() == "ok")
				{
					answers_.TryDequeue(out answer);
				}
				return "ok";
			}
			if (!answers_.TryDequeue(out answer) || answer == null)
			{
				return "yes";
			}
			return answer.Trim().ToLowerInvariant();
		}

		/// <summary>Next queued text; null when nothing is queued or a cancel was queued.</summary>
		internal static string nextText()
		{
			string text;
			return texts_.TryDequeue(out text) ? text : null;
		}

		internal static void call(Action message)
		{
			if (message != null)
			{
				guard(message);
			}
		}

		internal static void guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				report(e);
			}
		}

		internal static void report(Exception e)
		{
			++ExceptionCount;
			Debug.LogException(e);
		}

		private static void destroyPending()
		{
			while (pendingDestroy_.Count > 0)
			{
				Object[] list = pendingDestroy_.ToArray();
				pendingDestroy_.Clear();
				foreach (Object obj in list)
				{
					if (obj.destroyed_)
					{
						continue;
					}
					if (obj is GameObject go)
					{
						foreach (Component c in go.components_.ToArray())
						{
							destroyComponent(c);
						}
						destroyGameObject(go);
					}
					else if (obj is Component comp)
					{
						if (!(comp is Transform))
						{
							destroyComponent(comp);
						}
					}
					else
					{
						obj.destroyed_ = true;
					}
				}
			}
		}

		private static void destroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				call(b.messages_.onDestroy);
				behaviours_.Remove(b);
			}
			if (c is Camera cam)
			{
				cameras_.Remove(cam);
			}
			c.destroyed_ = true;
			if (c.gameObject_ != null)
			{
				c.gameObject_.components_.Remove(c);
			}
		}

		private static void destroyGameObject(GameObject go)
		{
			foreach (Component c in go.components_)
			{
				c.destroyed_ = true;
			}
			go.destroyed_ = true;
			gameObjects_.Remove(go);
		}
	}
}
