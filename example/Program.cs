/*
 * Runs a line-driven console session over stdin. Each line is echoed and split into a command word
 * and an argument. The command is dispatched to the importer, the project calls, a grammar or
 * particle test object, queued input or a scene dump. Then Host.Run steps frames until nothing is
 * left waiting, and the controls drawn in the last frame are printed. The "reduce" command works
 * on FileIO.LastLoaded, so it only succeeds after a load has filled that array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: reads one command a line, steps frames until nothing waits or runs, then
/// prints the screen. Arguments that may hold spaces are split on '|'.
/// </summary>
class Program
{
	static void Main()
	{
		// This is set before the loop, so it is in place before any command reaches FileIO.
		FileIO.startFolder = Directory.GetCurrentDirectory();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// The command is the text up to the first space. For "create My Project|Notes", cmd is
			// "create" and a is ["My Project", "Notes"]. With no space, arg is "" and a holds one
			// empty string.
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string arg = sp < 0 ? "" : line.Substring(sp + 1);
			string[] a = arg.Split('|');
			Console.WriteLine("> " + line);
			if(cmd == "quit")
			{
				// Quitting leaves before any frame runs, so nothing after the echo is printed for
				// this line.
				break;
			}
			try
			{
				// These stay null unless the command creates them, so the report after Run prints
				// only for "grammar" or "particles".
				Text text = null;
				ParticleSystem ps = null;
				TrailRenderer tr = null;
				switch(cmd)
				{
				case "projects":
					FileIO.ProjectsMenu();
					break;
				case "import":
					Import(arg);
					break;
				case "create":
					FileIO.ProjectSilentCreate(a[0], a[1], false);
					break;
				case "open":
					FileIO.ProjectSilentLoad(a[0], a[1]);
					break;
				case "reduce":
					// This throws when nothing has been loaded yet, and the exception is printed
					// as an error below.
					FileIO.LastLoaded[0].AddComponent<ProgMeshControl>();
					break;
				case "grammar":
					GameObject g = new GameObject("Grammar");
					text = g.AddComponent<Text>();
					LingoonaGrammarFormatter f = g.AddComponent<LingoonaGrammarFormatter>();
					f.Template = a[0];
					// For "Hello {0}|world", Template is "Hello {0}" and Parameters keeps only
					// ["world"].
					f.Parameters = new List<string>(a);
					f.Parameters.RemoveAt(0);
					break;
				case "particles":
					ParticleScaler s = new GameObject("Particles").AddComponent<ParticleScaler>();
					GameObject child = new GameObject("Particle System");
					child.transform.parent = s.transform;
					ps = child.AddComponent<ParticleSystem>();
					tr = child.AddComponent<TrailRenderer>();
					// One frame runs first, so the new components get their Start call before
					// particleScale is set; the frames of Host.Run then see the new value.
					Host.Step();
					s.particleScale = float.Parse(arg, CultureInfo.InvariantCulture);
					break;
				case "click":
					// Unlike the other commands, the coordinates are split on a space, as in
					// "click 10 20".
					string[] xy = arg.Split(' ');
					Host.Click(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					break;
				case "type":
					Host.Type(arg);
					break;
				case "scene":
					Scene();
					break;
				default:
					Console.WriteLine("unknown command: " + cmd);
					break;
				}
				// This runs after every command, even an unknown one, so queued clicks and typed
				// text reach the next frame's OnGUI.
				Host.Run();
				if(text)
				{
					Console.WriteLine("text: " + text.text);
				}
				if(ps)
				{
					// The parent is the ParticleScaler's object.
					Vector3 sc = ps.transform.parent.localScale;
					Console.WriteLine("startSize x" + ps.main.startSizeMultiplier + ", startSpeed x" + ps.main.startSpeedMultiplier
						+ ", gravity x" + ps.main.gravityModifierMultiplier + ", trail " + tr.startWidth + " to " + tr.endWidth
						+ ", localScale " + sc.x + " " + sc.y + " " + sc.z);
				}
			}
			catch(Exception e)
			{
				// After an error the controls below still print, from the last frame that was
				// stepped.
				Console.WriteLine("error: " + e.Message);
			}
			// GUI.BeginFrame replaces Host.Controls each frame, so only the last frame's controls
			// are listed.
			foreach(Host.Control c in Host.Controls)
			{
				Console.WriteLine(c.ToString());
			}
		}
	}

	/// <summary>
	/// import [PATH] [collider] [save]: words other than the two flags make up PATH.
	/// </summary>
	static void Import(string arg)
	{
		string path = "";
		bool collider = false;
		bool save = false;
		foreach(string w in arg.Split(' '))
		{
			if(w == "collider")
			{
				collider = true;
			}
			else if(w == "save")
			{
				save = true;
			}
			else if(w != "")
			{
				// The flags may appear anywhere, and the remaining words are rejoined with single
				// spaces. "my  model.obj collider" gives the path "my model.obj" with collider set
				// to true.
				path = path == "" ? w : path + " " + w;
			}
		}
		FileIO.LoadCallback callback = delegate(GameObject[] loaded)
		{
			foreach(GameObject go in loaded)
			{
				Console.WriteLine("loaded: " + go.name);
			}
		};
		if(path == "")
		{
			FileIO.Load3d(collider, save, callback);
		}
		else
		{
			FileIO.Load3d(path, collider, save, callback);
		}
	}

	static void Scene()
	{
		foreach(GameObject go in Host.Objects)
		{
			// Entries that test false are skipped.
			if(!go)
			{
				continue;
			}
			string s = go.name;
			MeshFilter mf = go.GetComponent<MeshFilter>();
			if(mf && mf.mesh)
			{
				// Each triangle takes three indices, so 36 indices report as 12 triangles.
				s += ": mesh " + mf.mesh.name + ", " + mf.mesh.vertices.Length + " vertices, " + mf.mesh.triangles.Length / 3 + " triangles";
			}
			MeshCollider mc = go.GetComponent<MeshCollider>();
			if(mc && mc.sharedMesh)
			{
				s += "; collider " + mc.sharedMesh.vertices.Length + " vertices";
			}
			MeshRenderer mr = go.GetComponent<MeshRenderer>();
			if(mr && mr.material)
			{
				Color c = mr.material.color;
				s += "; material (" + c.r + ", " + c.g + ", " + c.b + ", " + c.a + ")";
				if(mr.material.mainTexture)
				{
					s += " texture " + mr.material.mainTexture.name;
				}
			}
			Console.WriteLine(s);
		}
	}
}
