// Stands in for the Unity engine (it can't be had here): objects, components and the scene
// graph, with only the members that the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = "";
		internal bool destroyed;

		/// <summary>
		/// Carried out at the end of the frame; a GameObject takes its components and children.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if(obj != null)
			{
				Host.toDestroy.Add(obj);
			}
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.destroyed;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			transform.Collect(found);
			return found.ToArray();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>
		/// Runs to the first yield at once; the player loop resumes it one step a frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if(routine.MoveNext())
			{
				Host.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			}
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			Host.Objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Host.components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach(Component c in components)
			{
				if(c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}
	}

	public class Transform : Component
	{
		private Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if(_parent != null)
				{
					_parent.children.Remove(this);
				}
				_parent = value;
				if(value != null)
				{
					value.children.Add(this);
				}
			}
		}

		internal void Collect<T>(List<T> found)
		{
			foreach(Component c in gameObject.components)
			{
				if(c is T)
				{
					found.Add((T)(object)c);
				}
			}
			foreach(Transform child in children)
			{
				child.Collect(found);
			}
		}
	}
}
