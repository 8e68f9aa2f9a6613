// Stands in for the Unity engine's host (it can't be had here): the player loop that steps
// frames, and the input that the host queues for the next frame. The example and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// One control drawn in the last frame: kind, rect in screen coordinates and text.
		/// </summary>
		public class Control
		{
			public string kind;
			public Rect rect;
			public string text;

			public override string ToString()
			{
				return kind + " (" + rect.x + "," + rect.y + "," + rect.width + "," + rect.height + ") " + text;
			}
		}

		public static List<GameObject> Objects = new List<GameObject>();
		public static List<Control> Controls = new List<Control>();
		internal static List<Component> components = new List<Component>();
		internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		internal static List<Object> toDestroy = new List<Object>();

		/// <summary>
		/// A component waits to start or a coroutine runs.
		/// </summary>
		public static bool Busy
		{
			get
			{
				foreach(Component c in components)
				{
					if(c is MonoBehaviour && !((MonoBehaviour)c).started)
					{
						return true;
					}
				}
				return coroutines.Count > 0;
			}
		}

		public static void Click(float x, float y)
		{
			GUI.queuedClick = new Vector2(x, y);
		}

		public static void Type(string text)
		{
			GUI.queuedText = text;
		}

		/// <summary>
		/// Steps two frames, since a window acts on a pick the frame after it, then until nothing
		/// waits to start and no coroutine runs.
		/// </summary>
		public static void Run()
		{
			Step();
			for(int i = 0; i < 10000 && (i == 0 || Busy); i++)
			{
				Step();
			}
		}

		/// <summary>
		/// One frame: Start of the components there at its beginning, Update, OnGUI, one step of
		/// each coroutine started before it, then the Destroy calls.
		/// </summary>
		public static void Step()
		{
			List<Component> frame = new List<Component>(components);
			List<KeyValuePair<MonoBehaviour, IEnumerator>> running = new List<KeyValuePair<MonoBehaviour, IEnumerator>>(coroutines);
			foreach(Component c in frame)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			foreach(Component c in frame)
			{
				Call(c as MonoBehaviour, "Update");
			}
			GUI.BeginFrame();
			foreach(Component c in frame)
			{
				Call(c as MonoBehaviour, "OnGUI");
			}
			foreach(KeyValuePair<MonoBehaviour, IEnumerator> co in running)
			{
				bool more = false;
				if(!co.Key.destroyed)
				{
					try
					{
						more = co.Value.MoveNext();
					}
					catch(Exception e)
					{
						Debug.Log(e);
					}
				}
				if(!more)
				{
					coroutines.Remove(co);
				}
			}
			while(toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Remove(o);
			}
		}

		private static void Remove(Object o)
		{
			o.destroyed = true;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if(go != null)
			{
				Objects.Remove(go);
				foreach(Transform child in go.transform.children.ToArray())
				{
					Remove(child.gameObject);
				}
				go.transform.parent = null;
				foreach(Component k in go.components.ToArray())
				{
					Remove(k);
				}
			}
			else if(c != null)
			{
				c.gameObject.components.Remove(c);
				components.Remove(c);
			}
		}

		/// <summary>
		/// Calls a message method as the engine does, public or private, and logs what it throws.
		/// </summary>
		private static void Call(MonoBehaviour mb, string method)
		{
			if(mb == null || !mb.started || mb.destroyed)
			{
				return;
			}
			for(System.Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if(m != null)
				{
					try
					{
						m.Invoke(mb, null);
					}
					catch(TargetInvocationException e)
					{
						Debug.Log(e.InnerException);
					}
					return;
				}
			}
		}
	}
}
