/*
 * Parses COLLADA XML into one child mesh per geometry. For each triangles or polylist primitive,
 * the input elements give each attribute's offset and a stride, which slice the <p> index list
 * into face corners. Corners from all of a geometry's primitives go into one face list for
 * AddObject, and mat holds the material of the last primitive that names one. Materials are built
 * once per symbol in the materials cache. MakeMaterial is a nested coroutine: its yields,
 * including WWW texture loads, are passed out through Read to ModelLoader's runner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Imports a COLLADA .dae: each geometry becomes a child object with a mesh of its triangles and
/// polylists, and their materials give diffuse colours or textures.
/// </summary>
public class DAE : ModelLoader
{
	/// <summary>
	/// This is kept so MakeMaterial can search the whole document, not just one mesh.
	/// </summary>
	private XmlDocument xdoc;
	// Keyed by the primitives' material symbol.
	private Dictionary<string,Material> materials = new Dictionary<string,Material>();

	protected override IEnumerator Read(string text)
	{
		xdoc = new XmlDocument();
		xdoc.LoadXml(text);
		foreach(XmlElement geometry in xdoc.GetElementsByTagName("geometry"))
		{
			XmlElement mesh = geometry["mesh"];
			if(mesh==null)
			{
				continue;
			}
			// The primitives of one geometry fill these; a later primitive's input replaces an
			// earlier list.
			List<Vector3> v = null;
			List<Vector3> vn = null;
			List<Vector2> vt = null;
			List<FaceIndices[]> faces = new List<FaceIndices[]>();
			Material mat = null;

			foreach(XmlNode node in mesh.ChildNodes)
			{
				XmlElement prim = node as XmlElement;
				if(prim==null || (prim.Name!="triangles" && prim.Name!="polylist"))
				{
					continue;
				}

				// Each corner in <p> has one index per offset.
				int stride = 0;
				// An offset of -1 means there is no such input, and the face corners then get -1
				// indices.
				int vOff = -1;
				int nOff = -1;
				int tOff = -1;
				foreach(XmlElement input in prim.GetElementsByTagName("input"))
				{
					int off = int.Parse(input.GetAttribute("offset"));
					// Substring(1) drops the '#' of the URI reference.
					string source = input.GetAttribute("source").Substring(1);
					// The stride is the highest offset plus one. Inputs at offsets 0, 1 and 2 give
					// a stride of 3, and two inputs sharing offset 0 give a stride of 1.
					if(off>=stride)
					{
						stride = off+1;
					}
					switch(input.GetAttribute("semantic"))
					{
						case "VERTEX":
							vOff = off;
							// A VERTEX input names a vertices element, whose POSITION input names
							// the float source.
							foreach(XmlElement vi in Find(mesh, "vertices", "id", source).GetElementsByTagName("input"))
							{
								if(vi.GetAttribute("semantic")=="POSITION")
								{
									v = Vectors(mesh, vi.GetAttribute("source").Substring(1));
								}
							}
							break;
						case "NORMAL":
							nOff = off;
							vn = Vectors(mesh, source);
							break;
						case "TEXCOORD":
							// Only the first TEXCOORD set is read; its x and y become the UVs.
							if(tOff<0)
							{
								tOff = off;
								vt = new List<Vector2>();
								foreach(Vector3 t in Vectors(mesh, source))
								{
									vt.Add(new Vector2(t.x, t.y));
								}
							}
							break;
					}
				}

				int[] p = Ints(prim["p"].InnerText);
				// A polylist gives each face's corner count; triangles have three.
				int[] vcount = prim["vcount"]!=null ? Ints(prim["vcount"].InnerText) : null;
				int at = 0;
				// The variable at moves one stride per corner. For a polylist with vcount "4 3"
				// and stride 2, face 0 reads p[0..7] and face 1 reads p[8..13].
				for(int f = 0; at < p.Length; f++)
				{
					FaceIndices[] face = new FaceIndices[vcount!=null ? vcount[f] : 3];
					for(int i = 0; i < face.Length; i++, at += stride)
					{
						face[i].VertexIndex = p[at+vOff];
						face[i].NormalIndex = nOff<0 ? -1 : p[at+nOff];
						face[i].UvIndex = tOff<0 ? -1 : p[at+tOff];
					}
					faces.Add(face);
				}

				string symbol = prim.GetAttribute("material");
				if(symbol!="" && !FileIO.ignoreMaterials)
				{
					// A symbol is built only once, even when several geometries use it.
					if(!materials.ContainsKey(symbol))
					{
						IEnumerator r = MakeMaterial(symbol);
						while(r.MoveNext())
						{
							yield return r.Current;
						}
					}
					mat = materials[symbol];
				}
			}

			string gname = geometry.GetAttribute("name");
			AddObject(gname!="" ? gname : geometry.GetAttribute("id"), faces, v, vt, vn, mat);
		}
	}

	/// <summary>
	/// The material a symbol is bound to (by instance_material, else the material of that id), with
	/// its effect's diffuse colour or texture.
	/// </summary>
	private IEnumerator MakeMaterial(string symbol)
	{
		XmlElement root = xdoc.DocumentElement;
		string id = symbol;
		// The last instance_material with this symbol wins; if there is none, the symbol itself is
		// taken as the material id.
		foreach(XmlElement im in root.GetElementsByTagName("instance_material"))
		{
			if(im.GetAttribute("symbol")==symbol)
			{
				id = im.GetAttribute("target").Substring(1);
			}
		}
		Material mat = NewMaterial(id);
		// The material is cached right away, so it exists even when the method stops early without
		// a diffuse element.
		materials[symbol] = mat;

		XmlElement material = Find(root, "material", "id", id);
		string effectid = ((XmlElement)material.GetElementsByTagName("instance_effect")[0]).GetAttribute("url").Substring(1);
		XmlElement effect = Find(root, "effect", "id", effectid);
		XmlElement diffuse = (XmlElement)effect.GetElementsByTagName("diffuse")[0];
		if(diffuse==null)
		{
			yield break;
		}
		if(diffuse["color"]!=null)
		{
			float[] c = Floats(diffuse["color"].InnerText);
			// The four floats are read as RGBA.
			mat.color = new Color(c[0], c[1], c[2], c[3]);
		}
		else if(diffuse["texture"]!=null)
		{
			// The sampler's newparam leads to the surface's, and that to the image.
			string s = diffuse["texture"].GetAttribute("texture");
			XmlElement np;
			// This follows newparam sids until the name is no longer one. Texture "s1" leads to
			// sampler s1's source "surf", and surf's init_from "img", which is no sid, so "img" is
			// looked up as an image id.
			while((np = Find(effect, "newparam", "sid", s))!=null)
			{
				XmlNodeList next = np.GetElementsByTagName("source");
				if(next.Count==0)
				{
					next = np.GetElementsByTagName("init_from");
				}
				s = next[0].InnerText;
			}
			string file = Find(root, "image", "id", s)["init_from"].InnerText;
			// The path is resolved against the model's folder, and the yield waits for the load.
			WWW tex = new WWW(FileIO.ResolvePath(file, basepath, true));
			yield return tex;
			SetTexture(mat, tex, file);
		}
	}

	// The points of a source: its floats taken by its accessor's stride (up to three of them).
	private static List<Vector3> Vectors(XmlElement mesh, string id)
	{
		XmlElement source = Find(mesh, "source", "id", id);
		float[] f = Floats(source["float_array"].InnerText);
		int stride = int.Parse(((XmlElement)source.GetElementsByTagName("accessor")[0]).GetAttribute("stride"));
		List<Vector3> list = new List<Vector3>();
		// Floats short of a full stride are dropped. With stride 2 and 5 floats, two vectors are
		// made, each with z set to 0.
		for(int i = 0; i+stride <= f.Length; i += stride)
		{
			list.Add(new Vector3(f[i], stride>1 ? f[i+1] : 0, stride>2 ? f[i+2] : 0));
		}
		return list;
	}

	/// <summary>
	/// Returns the first descendant whose attribute matches, or null.
	/// </summary>
	private static XmlElement Find(XmlElement scope, string tag, string attr, string value)
	{
		foreach(XmlElement e in scope.GetElementsByTagName(tag))
		{
			if(e.GetAttribute(attr)==value)
			{
				return e;
			}
		}
		return null;
	}

	private static float[] Floats(string text)
	{
		// A null separator splits on any whitespace, and InvariantCulture reads '.' as the decimal
		// point.
		string[] s = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		float[] f = new float[s.Length];
		for(int i = 0; i < s.Length; i++)
		{
			f[i] = float.Parse(s[i], CultureInfo.InvariantCulture);
		}
		return f;
	}

	private static int[] Ints(string text)
	{
		string[] s = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		int[] n = new int[s.Length];
		for(int i = 0; i < s.Length; i++)
		{
			n[i] = int.Parse(s[i]);
		}
		return n;
	}
}
