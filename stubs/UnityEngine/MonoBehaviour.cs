// Stand-in for UnityEngine.MonoBehaviour, Coroutine, YieldInstruction and WaitForSeconds: the Unity
// messages (Awake, Start, Update, OnGUI, OnDestroy, private or public, also from a base class) are
// found by reflection; coroutines are stepped once a frame by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal Messages messages_;
		internal bool started_;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			c.step();
			if (!c.done_)
			{
				EngineHost.register(c);
			}
			return c;
		}

		internal sealed class Messages
		{
			public Action awake, start, update, onGUI, onDestroy;

			public static Messages bind(MonoBehaviour b)
			{
				Messages m = new Messages();
				m.awake = find(b, "Awake");
				m.start = find(b, "Start");
				m.update = find(b, "Update");
				m.onGUI = find(b, "OnGUI");
				m.onDestroy = find(b, "OnDestroy");
				return m;
			}

			private static Action find(MonoBehaviour b, string name)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo mi = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
					if (mi == null)
					{
						continue;
					}
					if (mi.ReturnType == typeof(IEnumerator))
					{
						// e.g. "IEnumerator Start()": Unity runs it as a coroutine.
						return () => b.StartCoroutine((IEnumerator)mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null));
					}
					return (Action)Delegate.CreateDelegate(typeof(Action), b, mi);
				}
				return null;
			}
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;

		public WaitForSeconds(float seconds)
		{
			seconds_ = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner_;
		private readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		private object waitFor_;
		private float resumeTime_;
		internal int stepFrame_ = -1;
		internal bool done_;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			owner_ = owner;
			stack_.Push(routine);
		}

		/// <summary>True when what the routine last yielded is over.</summary>
		internal bool ready()
		{
			if (waitFor_ is WWW www)
			{
				return www.isDone;
			}
			if (waitFor_ is WaitForSeconds)
			{
				return Time.time >= resumeTime_;
			}
			if (waitFor_ is Coroutine c)
			{
				return c.done_;
			}
			return true;
		}

		/// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested.</summary>
		internal void step()
		{
			stepFrame_ = EngineHost.FrameCount;
			waitFor_ = null;
			while (stack_.Count > 0)
			{
				IEnumerator top = stack_.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineHost.report(e);
					break;
				}
				if (!more)
				{
					stack_.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack_.Push(nested);
					continue;
				}
				waitFor_ = current;
				if (current is WaitForSeconds w)
				{
					resumeTime_ = Time.time + w.seconds_;
				}
				return;
			}
			done_ = true;
		}
	}
}
