/*
 * Drives FileIO's menus, imports and helpers as a user would. Host.Controls holds what the last
 * frame drew, and tests click controls found by their text, type into fields and run frames. They
 * then check FileIO's static fields, the files on disk and the project list. Tests that open a
 * window or project end through End, which closes the window, destroys what they made and the
 * project object, and clears isProject. Id gives project names unlikely to be in the project log
 * already.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each part of the program, run through its own flow.
public class ProgramTests
{
	static string Id()
	{
		return System.Guid.NewGuid().ToString("N").Substring(0, 6);
	}

	static bool Shown(string text)
	{
		return Host.Controls.Exists(c => c.text == text);
	}

	static bool NoWindow()
	{
		return !Host.Controls.Exists(c => c.kind == "Window");
	}

	// Clicks the last text field drawn (the project name) and types into it.
	static void Type(string text)
	{
		// Throws when no text field was drawn; the click lands just inside the field's top-left
		// corner to focus it.
		Host.Control f = Host.Controls.FindLast(c => c.kind == "TextField");
		Host.Click(f.rect.x + 1, f.rect.y + 1);
		Host.Type(text);
		Host.Run();
	}

	// Leaves no window, project or object of the test behind.
	static void End(params GameObject[] made)
	{
		// CloseGUI runs before the queued destroys; Destroy ignores a null ProjectGO, and nothing
		// is removed until Host.Run.
		FileIO.CloseGUI();
		foreach(GameObject go in made)
		{
			Object.Destroy(go);
		}
		Object.Destroy(FileIO.ProjectGO);
		FileIO.isProject = false;
		Host.Run();
	}

	// A 20 by 20 grid of 400 vertices as group "big", then one triangle as group "small".
	static string Grid()
	{
		// Vertex i sits at column i % 20 and row i / 20. The 380 face steps cover rows 0 to 18,
		// and skipping column 19 leaves 19 by 19 = 361 quads, each on 1-based vertices i + 1, i +
		// 2, i + 22 and i + 21, so i = 0 gives f 1 2 22 21.
		StringBuilder s = new StringBuilder();
		for(int i = 0; i < 400; i++)
		{
			s.Append("v " + i % 20 + " " + i / 20 + " 0\n");
		}
		s.Append("g big\n");
		for(int i = 0; i < 380; i++)
		{
			if(i % 20 < 19)
			{
				s.Append("f " + (i + 1) + " " + (i + 2) + " " + (i + 22) + " " + (i + 21) + "\n");
			}
		}
		s.Append("g small\nf 1 2 21\n");
		string path = Path.Combine(Setup.Temp(), "grid.obj");
		File.WriteAllText(path, s.ToString());
		return path;
	}

	[Fact]
	public void ProjectMenuCreatesAProject()
	{
		string dir = Setup.Temp();
		// Taken's folder already exists; folder names are lower-cased, with spaces turned to
		// underscores and _(XProject) added, as the taken_&_game_(XProject) checked below shows.
		Directory.CreateDirectory(Path.Combine(dir, "taken_(XProject)"));
		FileIO.ProjectsMenu();
		// After FileIO's first init, which sets dI itself.
		FileIO.dI = new DirectoryInfo(dir);
		Host.Run();
		Setup.ClickOn("Create New");
		Setup.ClickOn("Create");
		Assert.True(Shown("Please enter a name for this project!"));
		Type("Taken");
		Setup.ClickOn("Create");
		Assert.True(Shown("Folder with this project name already exists!"));
		// Appended to Taken in the field, making Taken & Game; the & passes, unlike the ? rejected
		// in the next test.
		Type(" & Game");
		Setup.ClickOn("Create");

		string folder = Path.Combine(dir, "taken_&_game_(XProject)");
		Assert.True(File.Exists(Path.Combine(folder, "ProjectData.xml")));
		Assert.Equal("Taken & Game", FileIO.CurProjectName);
		Assert.Equal(folder, FileIO.CurProjectFolder);
		Assert.Equal("Project:Taken & Game", FileIO.ProjectGO.name);
		Assert.Contains(FileIO.currentprojects, p => p.name == "Taken & Game" && p.projectfolder == folder);
		// The project log keeps each project as name::folder.
		Assert.Contains("Taken & Game::" + folder, File.ReadAllLines(Path.Combine(FileIO.AppDataFolder, "CurrentProjects.log")));
		Assert.True(NoWindow());
		End();
	}

	[Fact]
	public void ProjectMenuRejectsSymbolsAndFindsAnExistingProject()
	{
		string dir = Setup.Temp();
		string folder = Path.Combine(dir, "found_(XProject)");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "ProjectData.xml"), "<UnityProject><Project_Name>Found</Project_Name></UnityProject>");
		FileIO.ProjectsMenu();
		FileIO.dI = new DirectoryInfo(dir);
		Host.Run();
		Setup.ClickOn("Create New");
		Type("a?b");
		Setup.ClickOn("Create");
		Assert.Contains(Host.Controls, c => c.text.StartsWith("Please remove these"));
		// The rejected name made no folder: only found_(XProject) is there.
		Assert.Single(Directory.GetDirectories(dir));
		Setup.ClickOn("Cancel");
		Setup.ClickOn("Find Existing");
		// The name comes from Project_Name in the folder's ProjectData.xml, not from the folder
		// name.
		Setup.ClickOn("found_(XProject)");

		Assert.Equal("Found", FileIO.CurProjectName);
		Assert.Equal(folder, FileIO.CurProjectFolder);
		Assert.True(NoWindow());
		End();
	}

	[Fact]
	public void LoadedForgetsPathAndCallbackAndTheMenuListsAProjectOnce()
	{
		// A fresh list, so the project is on its first row.
		File.Delete(Path.Combine(Application.dataPath, "CurrentProjects.log"));
		FileIO.currentprojects = null;
		string dir = Setup.Temp();
		string name = "Seven " + Id();
		Assert.True(FileIO.ProjectSilentCreate(name, dir, false));
		Host.Run();
		int calls = 0;
		FileIO.LoadCallback count = delegate(GameObject[] g) { calls++; };
		// Without a path, Load3d opens the file browser as GUI number 0; CloseGUI then cancels it.
		FileIO.Load3d(false, false, count);
		Host.Run();
		Assert.Equal(0, FileIO.GUIno);
		Assert.True(Shown("Import 3D Object / Mesh"));
		FileIO.CloseGUI();
		Host.Run();

		// Neither the cancelled browser's callback nor an ended import's is called again.
		string obj = Path.Combine(dir, "t.obj");
		File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		FileIO.Load3d(obj, false, false);
		Host.Run();
		FileIO.Load3d(obj, false, false, count);
		Host.Run();
		FileIO.Load3d(obj, false, false);
		Host.Run();
		// Traced: only the middle load was given count, so the one call comes from it.
		Assert.Equal(1, calls);

		FileIO.ProjectsMenu();
		Host.Run();
		Assert.Single(Host.Controls, c => c.text == name);
		End();
	}

	[Fact]
	public void SilentCreateAndLoad()
	{
		string dir = Setup.Temp();
		string id = Id();
		string name = "Two " + id;
		string first = Path.Combine(dir, "two_" + id + "_(XProject)");
		// The second create of the same name gets _1 before the suffix and becomes the current
		// project.
		string second = Path.Combine(dir, "two_" + id + "_1_(XProject)");
		Assert.True(FileIO.ProjectSilentCreate(name, dir, false));
		Host.Run();
		Assert.True(FileIO.ProjectSilentCreate(name, dir, false));
		Host.Run();
		Assert.Equal(second, FileIO.CurProjectFolder);
		Assert.False(FileIO.ProjectSilentCreate(name, dir, true));

		// Listed: loaded, not created again.
		Assert.True(FileIO.ProjectSilentLoad(name, dir));
		Host.Run();
		// Of the two folders made for this name, the load picks the first.
		Assert.Equal(first, FileIO.CurProjectFolder);
		// Unlisted but on disk: loaded.
		string four = Path.Combine(dir, "four_(XProject)");
		Directory.CreateDirectory(four);
		File.WriteAllText(Path.Combine(four, "ProjectData.xml"), "<UnityProject><Project_Name>Four</Project_Name></UnityProject>");
		Assert.True(FileIO.ProjectSilentLoad("Four", dir));
		Host.Run();
		Assert.Equal(four, FileIO.CurProjectFolder);
		// A missing or unreadable data file fails, and the next load still runs.
		FileIO.Load3d(Path.Combine(dir, "none", "ProjectData.xml"));
		Host.Run();
		Assert.False(FileIO.isProject);
		// A bare & is not well-formed XML, so this data file can't be read.
		File.WriteAllText(Path.Combine(four, "ProjectData.xml"), "<UnityProject><Project_Name>A & B</Project_Name></UnityProject>");
		FileIO.Load3d(Path.Combine(four, "ProjectData.xml"));
		Host.Run();
		Assert.False(FileIO.isProject);
		// Neither listed nor on disk: the load creates three_(XProject) and opens it.
		Assert.True(FileIO.ProjectSilentLoad("Three", dir));
		Host.Run();
		Assert.Equal("Three", FileIO.CurProjectName);
		Assert.True(File.Exists(Path.Combine(dir, "three_(XProject)", "ProjectData.xml")));

		Directory.Delete(second, true);
		FileIO.ProjectsMenu();
		Host.Run();
		// Listing the menu drops the deleted folder's entry from the list and from the log.
		Assert.Single(FileIO.currentprojects, p => p.name == name);
		Assert.DoesNotContain(second, File.ReadAllText(Path.Combine(FileIO.AppDataFolder, "CurrentProjects.log")));
		End();
	}

	[Fact]
	public void FileBrowserListsEntersGoesUpImportsAndCancels()
	{
		string dir = Setup.Temp();
		string sub = Path.Combine(dir, "sub");
		Directory.CreateDirectory(sub);
		File.WriteAllText(Path.Combine(sub, "m.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		File.WriteAllText(Path.Combine(dir, "d.dae"), "");
		File.WriteAllText(Path.Combine(dir, "n.txt"), "");
		File.WriteAllText(Path.Combine(dir, "U.OBJ"), "");
		// Upper-case names are listed on other systems than Windows too.
		FileIO.OS = 1;
		GameObject[] got = null;
		FileIO.Load3d(false, false, delegate(GameObject[] g) { got = g; });
		FileIO.dI = new DirectoryInfo(dir);
		Host.Run();
		Assert.True(Shown("sub") && Shown("d.dae") && Shown("U.OBJ") && !Shown("n.txt"));
		FileIO.OS = 0;
		Setup.ClickOn("sub");
		Assert.True(Shown("m.obj") && Shown("Path: " + sub));
		// A folder that can no longer be listed sends the browser back up.
		Directory.CreateDirectory(Path.Combine(sub, "gone"));
		Host.Run();
		Host.Control gone = Host.Controls.Find(c => c.text == "gone");
		Host.Click(gone.rect.x + 1, gone.rect.y + 1);
		Host.Step();
		Directory.Delete(Path.Combine(sub, "gone"));
		Host.Run();
		Assert.True(Shown("m.obj") && Shown("Path: " + sub));
		// The control drawn with this text leads up to the parent folder, where d.dae is listed
		// again.
		Setup.ClickOn("FILEIO_folder_ps_img");
		Assert.True(Shown("d.dae"));
		Setup.ClickOn("sub");
		Setup.ClickOn("m.obj");
		// With no g line, the one object takes the file's name.
		Assert.Equal("m", got[0].name);
		Assert.True(NoWindow());

		FileIO.Load3d();
		Host.Run();
		Setup.ClickOn("Cancel");
		Assert.True(NoWindow());
		End(got[0].transform.parent.gameObject);
	}

	[Fact]
	public void ImportWithColliderReducesMeshesOver255Vertices()
	{
		FileIO.Load3d(Grid(), true, false);
		Host.Run();
		GameObject big = FileIO.LastLoaded[0];
		GameObject small = FileIO.LastLoaded[1];
		Mesh cm = big.GetComponent<MeshCollider>().sharedMesh;
		// 255 + 4245 * 400 / 65000 of the 400 welded vertices.
		Assert.Equal(281, cm.vertices.Length);
		Assert.True(cm.triangles.Length < big.GetComponent<MeshFilter>().mesh.triangles.Length);
		// The reduced collider mesh is named _CM_ followed by the group name.
		Assert.Equal("_CM_big", cm.name);
		// small has only 3 vertices, so its drawn mesh itself is the collider.
		Assert.Same(small.GetComponent<MeshFilter>().mesh, small.GetComponent<MeshCollider>().sharedMesh);
		// A transform-only object is passed over.
		GameObject empty = new GameObject("empty");
		MeshOp.AddReducedMeshColliders(new GameObject[] { empty }, "progmesh");
		Assert.Null(empty.GetComponent<MeshCollider>());
		End(big.transform.parent.gameObject, empty);
	}

	[Fact]
	public void ProgMeshControlSliderReducesTheMeshAndAddsACollider()
	{
		FileIO.Load3d(Grid(), false, false);
		Host.Run();
		GameObject big = FileIO.LastLoaded[0];
		Mesh mesh = big.GetComponent<MeshFilter>().mesh;
		int tris = mesh.triangles.Length;
		big.AddComponent<ProgMeshControl>();
		Host.Run();
		Assert.True(Shown("400"));
		Host.Control slider = Host.Controls.Find(c => c.kind == "Slider");
		// A click at the slider's middle picks half of the 400 vertices, and the mesh is reduced
		// in place to 200.
		Host.Click(slider.rect.x + slider.rect.width / 2, slider.rect.y + slider.rect.height / 2);
		Host.Run();
		Assert.True(Shown("200"));
		Assert.Equal(200, mesh.vertices.Length);
		Assert.True(mesh.triangles.Length < tris);
		Setup.ClickOn("Add Collider");
		Assert.Same(mesh, big.GetComponent<MeshCollider>().sharedMesh);
		End(big.transform.parent.gameObject);
	}

	[Fact]
	public void ResolvePathTriesBaseAndFileThenShorterBasesWithFileTails()
	{
		string dir = Setup.Temp();
		string a = Path.Combine(dir, "a");
		string m = Path.Combine(a, "m.obj");
		Directory.CreateDirectory(a);
		File.WriteAllText(m, "");
		Assert.Equal(m, FileIO.ResolvePath("m.obj", a + Path.DirectorySeparatorChar, false));
		Assert.Equal(m, FileIO.ResolvePath("m.obj", a, false));
		Assert.Equal(m, FileIO.ResolvePath(m, "nowhere", false));
		Assert.Equal("file://" + m, FileIO.ResolvePath("old\\a\\m.obj", Path.Combine(dir, "b"), true));
		Assert.Equal("", FileIO.ResolvePath("none.obj", dir, false));
		Assert.Equal("http://h/m.obj", FileIO.ResolvePath("m.obj", "http://h/", false));
		Assert.Equal("https://h/m.obj", FileIO.ResolvePath("m.obj", "https://h/", false));
	}

	[Fact]
	public void GrammarFallbackFillsTheFormatterText()
	{
		GameObject go = new GameObject("text");
		Text text = go.AddComponent<Text>();
		LingoonaGrammarFormatter f = go.AddComponent<LingoonaGrammarFormatter>();
		f.Template = "<<1>> flies <<2>><<3>><<0>>";
		f.Parameters = new List<string> { "Ann^n", "far" };
		Host.Run();
		// Traced: <<1>> is Ann^n without its ^n, <<2>> is far, and <<3>> and <<0>> have no
		// parameter and give nothing.
		Assert.Equal("Ann flies far", text.text);
		f.Parameters[1] = "home";
		// One frame is enough for the formatter to pick up a changed parameter.
		Host.Step();
		Assert.Equal("Ann flies home", text.text);
		End(go);

		// Tags that are not numbers come out as their inner text, and a number with no parameter
		// comes out as nothing.
		Assert.Equal("rule, a:rule", Lingoona.Grammar.useGrammar("<<rule>>, <<a:rule>>", new List<string>()));
		Assert.Equal("x rule", Lingoona.Grammar.useGrammar("<<1>>x <<rule>>"));
		Assert.Equal("Ann", Lingoona.Grammar.generateName("Ann", new List<string> { "Lee" }));
		Lingoona.Grammar.setLanguage("de");
		Assert.Null(Lingoona.Grammar.getLanguage());
	}

	[Fact]
	public void StringHashIsFnv1a()
	{
		Assert.Equal(0u, StringHasher.ComputeStringHash(null));
		Assert.Equal(2166136261u, StringHasher.ComputeStringHash(""));
		// 2166136261 is the 32-bit FNV offset basis, and 0xbf9cf968 is the FNV-1a value of foobar;
		// null gives 0.
		Assert.Equal(0xbf9cf968u, StringHasher.ComputeStringHash("foobar"));
	}
}
