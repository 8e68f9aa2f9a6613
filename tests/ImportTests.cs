/*
 * Runs the 3D import and the project save through Host's frame loop. Each test writes its input
 * into a fresh temp folder, starts a load or save, and lets Host.Run carry it through. It then
 * checks the objects, meshes, materials and files that result. Loads hand their objects to Got,
 * which keeps them in got, and CleanUp destroys an import's parent object so that later tests find
 * none of it.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ImportTests
{
	/// <summary>
	/// Last array handed to Got; a load that fails leaves it untouched, so the failing test clears
	/// it first.
	/// </summary>
	GameObject[] got;

	void Got(GameObject[] loaded)
	{
		got = loaded;
	}

	static Mesh MeshOf(GameObject go)
	{
		return go.GetComponent<MeshFilter>().mesh;
	}

	// The import's own object, named after the file, and everything below it.
	static void CleanUp(string name)
	{
		// Find gives null for an unknown name, which Destroy ignores; the destroy is only queued
		// until the Host.Run that follows.
		Object.Destroy(Host.Objects.Find(o => o.name == name));
		Host.Run();
	}

	[Fact]
	public void ObjImportBuildsGroupsWithMaterialsAndColliders()
	{
		string dir = Setup.Temp();
		Directory.CreateDirectory(Path.Combine(dir, "textures"));
		File.WriteAllBytes(Path.Combine(dir, "textures", "tex.png"), new Texture2D(2, 2).EncodeToPNG());
		// A material file from Windows: the texture is still named after its file.
		File.WriteAllText(Path.Combine(dir, "m.mtl"), "newmtl red\nKd 1 0 0\nmap_Kd textures\\tex.png\n");
		// Five vertices and two uvs; group quad uses material red on one four-cornered face, and
		// group tri has no usemtl and one triangle on vertices 1, 2 and 5.
		File.WriteAllText(Path.Combine(dir, "m.obj"), "mtllib m.mtl\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nvt 0 0\nvt 1 1\n"
			+ "g quad\nusemtl red\nf 1/1 2/1 3/2 4/2\ng tri\nf 1 2 5\n");
		FileIO.Load3d(Path.Combine(dir, "m.obj"), true, false, Got);
		Host.Run();

		Assert.Same(FileIO.LastLoaded, got);
		Assert.Equal(new string[] { "quad", "tri" }, new string[] { got[0].name, got[1].name });
		// Traced: the quad's four corners give 4 vertices, 2 triangles or 6 indices, and 4 uvs;
		// tri gives 3 vertices, 3 indices and 3 normals, though the file has no vn line.
		Assert.Equal(new int[] { 4, 6, 4, 3, 3, 3 }, new int[] { MeshOf(got[0]).vertices.Length, MeshOf(got[0]).triangles.Length, MeshOf(got[0]).uv.Length,
			MeshOf(got[1]).vertices.Length, MeshOf(got[1]).triangles.Length, MeshOf(got[1]).normals.Length });
		Material mat = got[0].GetComponent<MeshRenderer>().material;
		Assert.Equal(new Color(1, 0, 0), mat.color);
		// Named after the file alone, without the folder, the backslash or the extension.
		Assert.Equal("tex", mat.mainTexture.name);
		Assert.Equal(2, mat.mainTexture.width);
		Assert.Same(MeshOf(got[1]), got[1].GetComponent<MeshCollider>().sharedMesh);
		Assert.Equal("m", got[0].transform.parent.gameObject.name);
		CleanUp("m");

		// One TriPoly starts afresh on each polygon.
		TriPoly tp = new TriPoly();
		tp.Patch(new Vector3[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) });
		Assert.Equal(3, tp.Patch(new Vector3[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0) }).Length);
		// Two points can't make a triangle and give the single entry -1, not an empty array.
		Assert.Equal(new int[] { -1 }, tp.Patch(new Vector3[] { Vector3.zero, new Vector3(1, 0, 0) }));
	}

	[Fact]
	public void ObjImportOverHttpFetchesItsMaterialFileBesideIt()
	{
		string dir = Setup.Temp();
		File.WriteAllText(Path.Combine(dir, "h.obj"), "mtllib h.mtl\nusemtl blue\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		File.WriteAllText(Path.Combine(dir, "h.mtl"), "newmtl blue\nKd 0 0 1\n");
		// Port 0 makes the system pick a free port, which is read off and released for
		// HttpListener, which takes a URL prefix instead.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		// Serves the folder's files until it is stopped.
		Task.Run(() =>
		{
			while(true)
			{
				HttpListenerContext c = server.GetContext();
				// The request path, such as /h.mtl, is appended to the folder; false lets Close
				// return without waiting for the body to be sent.
				c.Response.Close(File.ReadAllBytes(dir + c.Request.Url.AbsolutePath), false);
			}
		});
		FileIO.Load3d(url + "h.obj", false, false, Got);
		Host.Run();
		server.Stop();
		Assert.Equal(new Color(0, 0, 1), got[0].GetComponent<MeshRenderer>().material.color);
		CleanUp("h");
	}

	[Fact]
	public void ObjImportOfAnUnreadablePathEndsWithoutCallback()
	{
		string dir = Setup.Temp();
		got = null;
		FileIO.Load3d(Path.Combine(dir, "none.obj"), false, false, Got);
		Host.Run();
		Assert.Null(got);
		// The object named none is still made, so Find returns it; its OBJ is absent or destroyed,
		// and either makes the implicit bool false.
		Assert.False(Host.Objects.Find(o => o.name == "none").GetComponent<OBJ>());
		CleanUp("none");

		// The failed load released the lock, so the next one runs.
		File.WriteAllText(Path.Combine(dir, "t.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		FileIO.Load3d(Path.Combine(dir, "t.obj"), false, false, Got);
		Host.Run();
		Assert.Single(got);
		CleanUp("t");
	}

	[Fact]
	public void DaeImportReadsPolylistNormalsAndDiffuseColour()
	{
		string dir = Setup.Temp();
		File.WriteAllText(Path.Combine(dir, "d.dae"), "<COLLADA xmlns=\"http://www.collada.org/2005/11/COLLADASchema\">"
			+ "<library_effects><effect id=\"e\"><profile_COMMON><technique sid=\"c\"><phong><diffuse><color>0 1 0 1</color></diffuse></phong></technique></profile_COMMON></effect></library_effects>"
			+ "<library_materials><material id=\"m\"><instance_effect url=\"#e\"/></material></library_materials>"
			+ "<library_geometries><geometry id=\"g\" name=\"shape\"><mesh>"
			+ "<source id=\"p\"><float_array>0 0 0 2 0 0 2 1 0 0 1 0 0 0 1</float_array><technique_common><accessor stride=\"3\"/></technique_common></source>"
			+ "<source id=\"n\"><float_array>1 0 0 0 -1 0</float_array><technique_common><accessor stride=\"3\"/></technique_common></source>"
			+ "<vertices id=\"v\"><input semantic=\"POSITION\" source=\"#p\"/></vertices>"
			+ "<polylist material=\"m\" count=\"2\"><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/><input semantic=\"NORMAL\" source=\"#n\" offset=\"1\"/>"
			+ "<vcount>4 3</vcount><p>0 0 1 0 2 0 3 0 0 1 1 1 4 1</p></polylist></mesh></geometry></library_geometries></COLLADA>");
		FileIO.Load3d(Path.Combine(dir, "d.dae"), false, false, Got);
		Host.Run();

		Assert.Single(got);
		Mesh mesh = MeshOf(got[0]);
		Assert.Equal("shape", got[0].name);
		// Traced: with NORMAL at offset 1, each corner takes two numbers of p; vcount 4 and 3 give
		// 7 corners, each its own vertex, and 2 + 1 triangles or 9 indices; corner 0 0 takes
		// normal 0, which is (1, 0, 0).
		Assert.Equal(7, mesh.vertices.Length);
		Assert.Equal(9, mesh.triangles.Length);
		Assert.Equal(new Vector3(1, 0, 0), mesh.normals[0]);
		Assert.Equal(new Color(0, 1, 0, 1), got[0].GetComponent<MeshRenderer>().material.color);
		CleanUp("d");
	}

	[Fact]
	public void SaveToProjectWritesMeshesUnderFreeNamesAndTextures()
	{
		string dir = Setup.Temp();
		Assert.True(FileIO.ProjectSilentCreate("p", dir, false));
		Host.Run();
		GameObject[] gos = new GameObject[2];
		for(int i = 0; i < 2; i++)
		{
			Mesh m = new Mesh();
			// Both meshes are named box, so the second is written as box_1 and the mesh itself is
			// renamed to match.
			m.name = "box";
			m.vertices = new Vector3[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
			m.triangles = i == 0 ? new int[] { 0, 1, 2 } : new int[] { 0, 1, 2, 2, 1, 3 };
			m.RecalculateNormals();
			if(i == 1)
			{
				m.uv = new Vector2[4];
			}
			gos[i] = new GameObject("o" + i);
			gos[i].AddComponent<MeshFilter>().mesh = m;
		}
		FileIO.SaveMeshesToProject(gos, false);
		// Four counts, 12 bytes a vertex and a normal, 8 a uv, 4 a triangle index.
		string meshes = Path.Combine(FileIO.CurProjectFolder, "Meshes");
		// Traced: 16 + 48 for vertices + 48 for normals + 12 for 3 indices is 124; box_1 adds 32
		// for its uvs and 24 for 6 indices, 168.
		Assert.Equal(16 + 96 + 12, new FileInfo(Path.Combine(meshes, "box.mesh")).Length);
		Assert.Equal(16 + 96 + 32 + 24, new FileInfo(Path.Combine(meshes, "box_1.mesh")).Length);
		Assert.Equal("box_1", MeshOf(gos[1]).name);

		Texture2D t = new Texture2D(3, 2);
		t.name = "pic";
		FileIO.SaveTextureToProject(t, false);
		Texture2D back = new Texture2D(1, 1);
		Assert.True(back.LoadImage(File.ReadAllBytes(Path.Combine(FileIO.CurProjectFolder, "Textures", "pic.png"))));
		Assert.Equal(new int[] { 3, 2 }, new int[] { back.width, back.height });
		Object.Destroy(gos[0]);
		Object.Destroy(gos[1]);
		Object.Destroy(FileIO.ProjectGO);
		FileIO.isProject = false;
		Host.Run();
	}
}
