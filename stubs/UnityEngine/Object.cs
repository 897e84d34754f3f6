// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and Transform (Unity 4.x API):
// objects live in EngineHost; Destroy takes effect at the end of the frame, after which the object
// compares equal to null as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed_;

		public string name { get; set; }

		public static void Destroy(Object obj)
		{
			if ((object)obj != null)
			{
				EngineHost.destroyLater(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// This stand-in never loads another scene, so every object already survives: nothing to mark.
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed_;
			bool yNull = (object)y == null || y.destroyed_;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && destroyed_);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		private readonly Transform transform_;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform_ = new Transform();
			attach(transform_);
			EngineHost.register(this);
		}

		public Transform transform
		{
			get { return transform_; }
		}

		/// <summary>Creates the component, attaches it and calls its Awake at once.</summary>
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			attach(c);
			if (c is Camera cam)
			{
				EngineHost.cameras_.Add(cam);
			}
			if (c is MonoBehaviour b)
			{
				b.messages_ = MonoBehaviour.Messages.bind(b);
				EngineHost.register(b);
				EngineHost.call(b.messages_.awake);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components_)
			{
				if (!c.destroyed_ && c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		private void attach(Component c)
		{
			c.gameObject_ = this;
			c.name = name;
			components_.Add(c);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject
		{
			get { return gameObject_; }
		}

		public Transform transform
		{
			get { return gameObject_ == null ? null : gameObject_.transform; }
		}

		/// <summary>Unity 4 shortcut for GetComponent&lt;Camera&gt;().</summary>
		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>()
		{
			return gameObject_ == null ? default(T) : gameObject_.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	/// <summary>No parenting here, so the local position is the world position.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition { get; set; }

		public Vector3 position
		{
			get { return localPosition; }
			set { localPosition = value; }
		}
	}
}
