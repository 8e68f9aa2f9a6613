// Stands in for the Unity engine's immediate-mode GUI (it can't be had here), drawn as a text
// screen: each frame keeps the controls drawn (Host.Controls), and the input that the host queued
// goes to them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object
	{
	}

	public class GUIContent
	{
		public string text;
		public Texture2D image;

		public GUIContent(string text, Texture2D image)
		{
			this.text = text;
			this.image = image;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		/// <summary>
		/// The skin is editor art and not shipped: null keeps the default, and style names are
		/// accepted as they are.
		/// </summary>
		public static GUISkin skin { get; set; }

		internal static Vector2? queuedClick;
		internal static string queuedText;
		private static Vector2? click;
		private static string typed;
		private static Rect? focus;

		/// <summary>
		/// A group: where its contents start on the screen, where they are clipped, and the next
		/// free row for layout controls.
		/// </summary>
		internal class Group
		{
			public Rect screen;
			public Rect clip;
			public float row;
		}
		internal static List<Group> groups = new List<Group>();

		internal static void BeginFrame()
		{
			Host.Controls = new List<Host.Control>();
			click = queuedClick;
			typed = queuedText;
			queuedClick = null;
			queuedText = null;
			groups.Clear();
			groups.Add(new Group { screen = new Rect(0, 0, Screen.width, Screen.height), clip = new Rect(0, 0, Screen.width, Screen.height) });
		}

		internal static void BeginGroup(Rect position)
		{
			Group g = groups[groups.Count - 1];
			Rect r = new Rect(g.screen.x + position.x, g.screen.y + position.y, position.width, position.height);
			float x = Math.Max(r.x, g.clip.x);
			float y = Math.Max(r.y, g.clip.y);
			Rect clip = new Rect(x, y, Math.Min(r.x + r.width, g.clip.x + g.clip.width) - x, Math.Min(r.y + r.height, g.clip.y + g.clip.height) - y);
			groups.Add(new Group { screen = r, clip = clip });
		}

		internal static void EndGroup()
		{
			groups.RemoveAt(groups.Count - 1);
		}

		/// <summary>
		/// Records a control in screen coordinates; null where its group clips it away.
		/// </summary>
		internal static Host.Control Draw(string kind, Rect position, string text)
		{
			Group g = groups[groups.Count - 1];
			Rect screen = new Rect(g.screen.x + position.x, g.screen.y + position.y, position.width, position.height);
			if(screen.x >= g.clip.x + g.clip.width || screen.y >= g.clip.y + g.clip.height || screen.x + screen.width <= g.clip.x || screen.y + screen.height <= g.clip.y)
			{
				return null;
			}
			Host.Control c = new Host.Control { kind = kind, rect = screen, text = text };
			Host.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// Whether the queued click falls on a control drawn in the current group; it takes the click.
		/// </summary>
		internal static bool Clicked(Host.Control c)
		{
			if(c != null && click.HasValue && c.rect.Contains(click.Value) && groups[groups.Count - 1].clip.Contains(click.Value))
			{
				click = null;
				return true;
			}
			return false;
		}

		private static string Name(Texture2D image)
		{
			return image == null ? "" : image.name;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Draw("Window", clientRect, text);
			BeginGroup(clientRect);
			func(id);
			EndGroup();
			return clientRect;
		}

		/// <summary>
		/// The host has no dragging, only clicks, so a window stays where it is.
		/// </summary>
		public static void DragWindow()
		{
		}

		public static void Box(Rect position, Texture2D image)
		{
			Draw("Box", position, Name(image));
		}

		public static void Box(Rect position, string text, string style)
		{
			Draw("Box", position, text);
		}

		public static void Label(Rect position, string text)
		{
			Draw("Label", position, text);
		}

		public static void Label(Rect position, string text, string style)
		{
			Label(position, text);
		}

		public static bool Button(Rect position, Texture2D image)
		{
			return Button(position, Name(image));
		}

		public static bool Button(Rect position, string text)
		{
			return Clicked(Draw("Button", position, text));
		}

		public static bool Button(Rect position, string text, string style)
		{
			return Button(position, text);
		}

		public static string TextField(Rect position, string text)
		{
			return TextField(position, text, int.MaxValue);
		}

		/// <summary>
		/// A click gives the field the keyboard focus; typed text goes into the focused field.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength)
		{
			Host.Control c = Draw("TextField", position, text);
			if(Clicked(c))
			{
				focus = c.rect;
			}
			if(c != null && typed != null && focus.HasValue && focus.Value.Equals(c.rect))
			{
				text = text + typed;
				typed = null;
				if(text.Length > maxLength)
				{
					text = text.Substring(0, maxLength);
				}
				c.text = text;
			}
			return text;
		}

		/// <summary>
		/// A click sets the value under its x.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2? at = click;
			Host.Control c = Draw("Slider", position, "" + value);
			if(Clicked(c))
			{
				value = leftValue + (at.Value.x - c.rect.x) / c.rect.width * (rightValue - leftValue);
				c.text = "" + value;
			}
			return value;
		}
	}

	public static class GUILayout
	{
		/// <summary>
		/// The height of the row that each layout button takes.
		/// </summary>
		public const float RowHeight = 20;

		public static void BeginArea(Rect screenRect)
		{
			GUI.BeginGroup(screenRect);
		}

		public static void EndArea()
		{
			GUI.EndGroup();
		}

		/// <summary>
		/// The host can't scroll, so the position stays.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static bool Button(GUIContent content, string style)
		{
			GUI.Group g = GUI.groups[GUI.groups.Count - 1];
			Rect position = new Rect(0, g.row, g.screen.width, RowHeight);
			g.row += RowHeight;
			return GUI.Clicked(GUI.Draw("Button", position, content.text));
		}
	}
}
