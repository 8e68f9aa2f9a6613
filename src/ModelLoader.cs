using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The part OBJ and DAE share: loading the file, building meshes from face corners, and the end
/// of a load.
/// </summary>
public abstract class ModelLoader : MonoBehaviour
{
	public string objPath;
	public bool MakeCollider;
	public bool SaveToProject;

	// The folder of the model file, where its material and texture files are looked for; an http(s)
	// one keeps its last "/", as ResolvePath joins it to a file name as it is.
	protected string basepath;
	protected List<GameObject> loaded = new List<GameObject>();
	protected List<Texture2D> textures = new List<Texture2D>();

	protected void Start()
	{
		string url = objPath;
		if(!objPath.Contains("http://") && !objPath.Contains("https://"))
		{
			basepath = Path.GetDirectoryName(objPath);
			url = "file://"+objPath;
		}
		else
		{
			basepath = objPath.Substring(0,objPath.LastIndexOf("/")+1);
		}
		StartCoroutine(Load(url));
	}

	/// <summary>
	/// Reads the file's text into child objects through AddObject; it may yield WWW loads.
	/// </summary>
	protected abstract IEnumerator Read(string text);

	private IEnumerator Load(string url)
	{
		WWW loader = new WWW(url);
		yield return loader;
		if(loader.error!=null)
		{
			Debug.Log("File Not Found: "+objPath);
			FileIO.Loaded(false);
			Destroy(this);
			yield break;
		}
		IEnumerator r = Read(loader.text);
		while(r.MoveNext())
		{
			yield return r.Current;
		}

		FileIO.LastLoaded = loaded.ToArray();
		if(MakeCollider)
		{
			MeshOp.AddReducedMeshColliders(FileIO.LastLoaded, "progmesh");
		}
		if(SaveToProject)
		{
			FileIO.SaveMeshesToProject(FileIO.LastLoaded, false);
			FileIO.SaveTexturesToProject(textures.ToArray(), false);
		}
		FileIO.Loaded(true);
		Destroy(this);
	}

	/// <summary>
	/// Adds a child object whose mesh has one vertex for each distinct corner of the faces. A
	/// corner's UvIndex or NormalIndex is -1 when it has none.
	/// </summary>
	protected void AddObject(string name, List<FaceIndices[]> faces, List<Vector3> v, List<Vector2> vt, List<Vector3> vn, Material mat)
	{
		Dictionary<FaceIndices,int> vertexOf = new Dictionary<FaceIndices,int>();
		List<Vector3> verts = new List<Vector3>();
		List<Vector3> norms = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();
		bool hasNormals = true;
		bool hasUv = false;

		foreach(FaceIndices[] face in faces)
		{
			Vector3[] points = new Vector3[face.Length];
			int[] ids = new int[face.Length];
			for(int i = 0; i < face.Length; i++)
			{
				FaceIndices c = face[i];
				points[i] = v[c.VertexIndex];
				if(!vertexOf.TryGetValue(c, out ids[i]))
				{
					ids[i] = verts.Count;
					vertexOf.Add(c, ids[i]);
					verts.Add(points[i]);
					norms.Add(c.NormalIndex<0 ? Vector3.zero : vn[c.NormalIndex]);
					uvs.Add(c.UvIndex<0 ? Vector2.zero : vt[c.UvIndex]);
					hasNormals = hasNormals && c.NormalIndex>=0;
					hasUv = hasUv || c.UvIndex>=0;
				}
			}
			int[] t = new TriPoly().Patch(points);
			if(t[0]!=-1)
			{
				foreach(int k in t)
				{
					tris.Add(ids[k]);
				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = verts.ToArray();
		if(hasUv)
		{
			mesh.uv = uvs.ToArray();
		}
		mesh.triangles = tris.ToArray();
		if(hasNormals)
		{
			mesh.normals = norms.ToArray();
		}
		else
		{
			mesh.RecalculateNormals();
		}

		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<MeshRenderer>();
		if(mat!=null)
		{
			go.GetComponent<MeshRenderer>().material = mat;
		}
		loaded.Add(go);
	}

	protected Material NewMaterial(string name)
	{
		Material mat = new Material(Shader.Find("Diffuse"));
		mat.name = name;
		return mat;
	}

	/// <summary>
	/// Gives the material the texture of a finished WWW load, named after its file.
	/// </summary>
	protected void SetTexture(Material mat, WWW www, string file)
	{
		if(www.error!=null)
		{
			Debug.Log("Texture Not Found: "+file);
			return;
		}
		Texture2D tex = www.texture;
		tex.name = Path.GetFileNameWithoutExtension(file.Replace("\\","/"));
		mat.mainTexture = tex;
		textures.Add(tex);
	}
}
