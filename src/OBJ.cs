/*
 * Parses OBJ text line by line. The v, vt and vn lists grow across the whole file, since face
 * indices count from the file's start. Faces collect per object until an o or g line, or the end,
 * hands them to AddObject with the current material. A mtllib line loads the library over WWW and
 * runs ReadMtl, whose texture loads also yield out through Read. Only materials read before a
 * usemtl line can be found by it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Imports a Wavefront .obj: each object or group becomes a child object with a mesh, and the
/// materials of its .mtl give colours and textures.
/// </summary>
public class OBJ : ModelLoader
{
	private List<Vector3> v = new List<Vector3>();
	private List<Vector2> vt = new List<Vector2>();
	private List<Vector3> vn = new List<Vector3>();
	private Dictionary<string,Material> materials = new Dictionary<string,Material>();

	// The object being read.
	private string objName;
	/// <summary>
	/// EndObject replaces this list after each object.
	/// </summary>
	private List<FaceIndices[]> faces = new List<FaceIndices[]>();
	private Material mat;

	protected override IEnumerator Read(string text)
	{
		// Faces before any o or g line take the loader object's own name.
		objName = gameObject.name;
		foreach(string line in text.Split('\n'))
		{
			string[] s = line.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lone keywords have fewer than two tokens and are skipped.
			if(s.Length<2)
			{
				continue;
			}
			switch(s[0])
			{
				case "v":
					v.Add(new Vector3(F(s[1]), F(s[2]), F(s[3])));
					break;
				case "vt":
					vt.Add(new Vector2(F(s[1]), F(s[2])));
					break;
				case "vn":
					vn.Add(new Vector3(F(s[1]), F(s[2]), F(s[3])));
					break;
				case "f":
					FaceIndices[] face = new FaceIndices[s.Length-1];
					for(int i = 1; i < s.Length; i++)
					{
						// v, v/vt, v//vn or v/vt/vn, counted from 1.
						string[] c = s[i].Split('/');
						// "5/2/3" gives indices 4, 1 and 2; "5//3" gives UvIndex -1 and
						// NormalIndex 2.
						face[i-1].VertexIndex = int.Parse(c[0])-1;
						face[i-1].UvIndex = c.Length>1 && c[1]!="" ? int.Parse(c[1])-1 : -1;
						face[i-1].NormalIndex = c.Length>2 && c[2]!="" ? int.Parse(c[2])-1 : -1;
					}
					faces.Add(face);
					break;
				case "o":
				case "g":
					EndObject();
					// The name is the rest of the line, so "g my part" gives "my part".
					objName = line.Trim().Substring(1).Trim();
					break;
				case "usemtl":
					// An unknown name sets mat to null.
					materials.TryGetValue(s[1], out mat);
					break;
				case "mtllib":
					if(!FileIO.ignoreMaterials)
					{
						// Substring(6) drops "mtllib" and keeps any spaces in the file name.
						string file = line.Trim().Substring(6).Trim();
						WWW mtl = new WWW(FileIO.ResolvePath(file, basepath, true));
						yield return mtl;
						if(mtl.error!=null)
						{
							Debug.Log("Material Library Not Found: "+file);
						}
						else
						{
							IEnumerator r = ReadMtl(mtl.text);
							while(r.MoveNext())
							{
								yield return r.Current;
							}
						}
					}
					break;
			}
		}
		EndObject();
	}

	private IEnumerator ReadMtl(string text)
	{
		Material m = null;
		foreach(string line in text.Split('\n'))
		{
			string[] s = line.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			if(s.Length<2)
			{
				continue;
			}
			if(s[0]=="newmtl")
			{
				m = NewMaterial(s[1]);
				// A repeated newmtl name replaces the earlier material.
				materials[s[1]] = m;
			}
			else if(s[0]=="Kd" && m!=null)
			{
				// The three-value Color has an alpha of 1.
				m.color = new Color(F(s[1]), F(s[2]), F(s[3]));
			}
			else if(s[0]=="map_Kd" && m!=null)
			{
				// The file name is last, after any options.
				string file = s[s.Length-1];
				WWW tex = new WWW(FileIO.ResolvePath(file, basepath, true));
				yield return tex;
				SetTexture(m, tex, file);
			}
		}
	}

	// The faces read so far become an object.
	private void EndObject()
	{
		// Consecutive o or g lines make no empty object. The value of mat carries over to the next
		// object.
		if(faces.Count>0)
		{
			AddObject(objName, faces, v, vt, vn, mat);
		}
		faces = new List<FaceIndices[]>();
	}

	private static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
