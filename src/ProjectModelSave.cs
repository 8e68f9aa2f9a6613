using UnityEngine;
using System.IO;

/// <summary>
/// Writes the meshes and textures of a project's Meshes and Textures folders.
/// </summary>
public static class ProjectModelSave
{
	/// <summary>
	/// Four counts (vertices, normals, uv, triangles), then the vertices, normals and uv as floats
	/// and the triangle indices as ints.
	/// </summary>
	public static void WriteMesh(Mesh mesh, string path)
	{
		Vector3[] v = mesh.vertices;
		Vector3[] n = mesh.normals;
		Vector2[] uv = mesh.uv;
		int[] t = mesh.triangles;
		using(BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(v.Length);
			w.Write(n.Length);
			w.Write(uv.Length);
			w.Write(t.Length);
			Write(w, v);
			Write(w, n);
			foreach(Vector2 p in uv)
			{
				w.Write(p.x);
				w.Write(p.y);
			}
			foreach(int i in t)
			{
				w.Write(i);
			}
		}
	}

	private static void Write(BinaryWriter w, Vector3[] points)
	{
		foreach(Vector3 p in points)
		{
			w.Write(p.x);
			w.Write(p.y);
			w.Write(p.z);
		}
	}

	public static void WriteTexture(Texture2D texture, string path)
	{
		File.WriteAllBytes(path, texture.EncodeToPNG());
	}
}
