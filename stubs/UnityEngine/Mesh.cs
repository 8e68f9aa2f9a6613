// Stands in for the Unity engine's meshes, renderers and materials (it can't be had here), with
// the members that the project's code calls. Nothing is drawn: the host prints the scene.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];

		// The getters return copies, as the engine's do.
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
		}

		/// <summary>
		/// Each vertex gets the normalised sum of the normals of its triangles, weighted by their
		/// area; triangles wind clockwise seen from the front.
		/// </summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for(int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				Vector3 a = _vertices[_triangles[i]];
				Vector3 face = Vector3.Cross(_vertices[_triangles[i + 1]] - a, _vertices[_triangles[i + 2]] - a);
				for(int k = 0; k < 3; k++)
				{
					n[_triangles[i + k]] = n[_triangles[i + k]] + face;
				}
			}
			for(int i = 0; i < n.Length; i++)
			{
				n[i].Normalize();
			}
			_normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class MeshCollider : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshRenderer : Component
	{
		public Material material { get; set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture2D mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}
}
