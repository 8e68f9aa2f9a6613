// Stands in for the Unity engine's application, screen, log, attributes, UI text and particle
// types (it can't be had here), with the members that the project's code calls.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer
	}

	public static class Application
	{
		/// <summary>
		/// The program's folder.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

		public static RuntimePlatform platform
		{
			get
			{
				if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					return RuntimePlatform.WindowsPlayer;
				}
				return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}
	}

	/// <summary>
	/// The host's window.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	/// <summary>
	/// Marks a script whose Update also runs in the editor; the host has no editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteAlways : Attribute
	{
	}

	public class ParticleSystem : Component
	{
		private float startSize = 1;
		private float startSpeed = 5;
		private float gravityModifier = 0;

		public MainModule main { get { return new MainModule(this); } }

		/// <summary>
		/// A view of its system: setting a value sets it on the system.
		/// </summary>
		public struct MainModule
		{
			private ParticleSystem ps;

			internal MainModule(ParticleSystem ps)
			{
				this.ps = ps;
			}

			public float startSizeMultiplier { get { return ps.startSize; } set { ps.startSize = value; } }
			public float startSpeedMultiplier { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
			public float gravityModifierMultiplier { get { return ps.gravityModifier; } set { ps.gravityModifier = value; } }
		}
	}

	public class TrailRenderer : Component
	{
		public float startWidth = 1;
		public float endWidth = 1;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}
}
