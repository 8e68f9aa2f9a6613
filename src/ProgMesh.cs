/*
 * Builds progressive meshes by repeatedly collapsing the cheapest edge of a welded vertex graph,
 * then uses the resulting vertex ranking to produce reduced meshes at any vertex count.
 * ProgMesh.CalculatePM must run first: it welds corners, links Vertex and Triangle objects, ranks
 * each vertex by when it was removed, and reorders the arrays so that rank equals index.
 * UpdateMesh then maps each corner down to a kept vertex. MeshOp uses this to give large meshes a
 * lighter MeshCollider, while ProgMeshControl drives the render mesh from an on-screen slider.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshOp : MonoBehaviour {
	
	/// <summary>
	/// Only the "progmesh" method does anything. Meshes over 255 vertices get a reduced collider
	/// whose vertex target grows linearly with the welded count, so 13000 welded vertices give
	/// FloorToInt(255 + 4245 * 0.2) = 1104, clamped to the total. Smaller meshes reuse the render
	/// mesh as their collider, and objects without a mesh are only logged.
	/// </summary>
	public static void AddReducedMeshColliders(GameObject[]  gs, string method )
	{
		if(method=="progmesh")
		{
			for(int i=0; i<gs.Length; i++)
			{	
				if(gs[i].GetComponent<MeshFilter>()!=null && gs[i].GetComponent<MeshFilter>().mesh!=null)
				{
					ProgMesh PM;
					Mesh mesh = gs[i].GetComponent<MeshFilter>().mesh;
					string oldname = "_CM_" + mesh.name;
					// The threshold reads the raw vertex count before welding, so VerticesTotal
					// can be smaller than this.
					if(mesh.vertices.Length > 255)
					{
						PM = new ProgMesh ();
						PM.CalculatePM(mesh);
						int nummeshrender = Mathf.FloorToInt(255 + (4245 * (PM.VerticesTotal / 65000.0f)));
						if(nummeshrender > PM.VerticesTotal)
						{
							nummeshrender = PM.VerticesTotal;
						}
						PM.UpdateMesh (nummeshrender);
						Mesh newmesh = new Mesh();
						newmesh.vertices = PM.finalvertices;
						newmesh.normals = PM.finalnormals;
						newmesh.triangles = PM.finaltriangles;
						gs[i].AddComponent<MeshCollider>();
						gs[i].GetComponent<MeshCollider>().sharedMesh = newmesh;
						gs[i].GetComponent<MeshCollider>().sharedMesh.name = oldname;
					}
					else{
						gs[i].AddComponent<MeshCollider>();
						gs[i].GetComponent<MeshCollider>().sharedMesh = gs [i].GetComponent<MeshFilter> ().mesh;
					}
				}
				else{
					Debug.Log ("Transform Only :" + gs[i].name);
				}

			}
			
		}
			
	}



	
}

/// <summary>
/// Lets a window slider choose the percentage of welded vertices to show. The slider only sets a
/// flag, and Update rebuilds the mesh once the calculation is done and no update is running.
/// </summary>
public class ProgMeshControl:MonoBehaviour {
	private ProgMesh PM;

	private Mesh mesh;

	private MeshFilter msf;

	private Mesh originalMesh;

	public GUISkin FileIO_Skin;

	float ratio = 100;
	float oldratio = 100;
	private int DialogueWidth = 350;
	private int DialogueHeight = 150;
	private int Dialoguex = 100;
	private int Dialoguey = 100;
	private Rect DialogueBox;

	bool alteredMesh = false;
	void Init () 
	{
		oldratio = ratio;
		PM = new ProgMesh ();
		mesh = GetComponent<MeshFilter>().mesh;
		PM.CalculatePM (mesh);
	}

	/// <summary>
	/// Converts the 0-100 ratio to a vertex count and rewrites the mesh in place. Clear comes first
	/// so the old triangle indices never refer past the end of the shorter vertex array.
	/// </summary>
	public void UpdateMesh () 
	{
		PM.UpdateMesh (ratio);
		mesh.Clear();
		mesh.vertices = PM.finalvertices;
		mesh.normals = PM.finalnormals;
		mesh.triangles = PM.finaltriangles;
		GetComponent<MeshFilter>().mesh = mesh;
	}
	// Use this for initialization
	void Start () {
		// The window rect is set before Init, and Init runs the whole collapse calculation
		// directly at start.
		DialogueBox  = new Rect(Dialoguex,Dialoguey,DialogueWidth,DialogueHeight);
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
		if(PM.Calculated && !PM.Calculating && alteredMesh)
		{
			UpdateMesh ();
			alteredMesh = false;
		}			
	}

	void OnGUI()
	{

		DialogueBox = GUI.Window(0,DialogueBox,Display,"");
	}

	/// <summary>
	/// Shows the current vertex count and hides the slider while an update is running. The button
	/// builds a MeshCollider from whatever reduced mesh is current, and DragWindow lets the window
	/// be moved.
	/// </summary>
	private void Display(int windowID)
	{
		GUILayout.BeginArea(new Rect(10,10,DialogueWidth-20,DialogueHeight-20));

		GUI.Label(new Rect(0,0,200,25),""+PM.render_num);


		if(!PM.Calculating)
		{
			ratio = GUI.HorizontalSlider (new Rect (50, 15, 300, 45), ratio, 0, 100);
			if(oldratio!=ratio)
			{
				oldratio = ratio;
				alteredMesh = true;
			}
		}

		if(GUI.Button(new Rect(0,60,100,40),"Add Collider"))
		{
			transform.gameObject.AddComponent<MeshCollider>();
			GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().mesh;
		}
		GUILayout.EndArea();
		GUI.DragWindow();
	}

}

public class ProgMesh {

	/// <summary>
	/// A face in the collapse graph. Its constructor registers the face with each corner and links
	/// every pair of corners as neighbours, skipping links that already exist by id.
	/// </summary>
	private class Triangle
	{
		//Initial Vertices Index
		public Vertex[] vertex;
		
		public Vector3 normal;

		//is Deleted?
		public bool deleted;

		public Triangle(Vertex _v0,Vertex _v1,Vertex _v2)
		{
			//create triangle 
			vertex = new Vertex[3];
			vertex[0]=_v0;
			vertex[1]=_v1;
			vertex[2]=_v2;


			//get the normals
			ComputeNormal();

			
			//attach face and neighbours to each vertex
			for(int i=0 ; i<3 ; i++)
			{
				vertex[i].face.Add (this);
				
				for(int j=0 ; j<3 ; j++)
				{
					if(i!=j)
					{
						bool neighbourexists = false;
						
						for(int k=0 ;  k<vertex[i].neighbour.Count;k++)
						{
							if(vertex[i].neighbour[k].id == vertex[j].id)
							{
								neighbourexists = true;
							}
						}
						if(!neighbourexists)
						{
							vertex[i].neighbour.Add(vertex[j]);
						}
					}
				}
			}		
		}

		/// <summary>
		/// Detaches the face from its corners, then drops each edge's neighbour link unless another
		/// remaining face still shares that edge.
		/// </summary>
		public void RemoveTriangle()
		{
			for(int i = 0 ; i < 3; i++)
			{
				if(vertex[i]!=null)
				{
					vertex[i].face.Remove(this);
				}
			}

			for(int i = 0 ; i < 3 ; i++)
			{
				int i2 = (i+1)%3;
				
				if(vertex[i]==null || vertex[i2]==null)
					continue;
				vertex[i].RemoveIfNonNeighbour(vertex[i2]);
				vertex[i2].RemoveIfNonNeighbour(vertex[i]);
			}
		}		

		public bool HasVertex(Vertex v)
		{
			return (v==vertex[0]||v==vertex[1]||v==vertex[2]);
		}

		/// <summary>
		/// A degenerate face keeps a zero normal instead of normalising a zero vector.
		/// </summary>
		public void ComputeNormal()
		{
			Vector3 v0 = vertex[1].position-vertex[0].position;
			Vector3 v1 = vertex[2].position-vertex[1].position;
			
			normal  = Vector3.Cross(v0,v1);
			if(normal.magnitude == 0)
				return;
			normal.Normalize();
		}

		/// <summary>
		/// A vold not found in slot 0 or 1 is taken to be in slot 2. Links that vold no longer
		/// shares a face with are dropped, the three corners are relinked, and the normal is
		/// refreshed for later cost passes.
		/// </summary>
		public void ReplaceVertex(Vertex vold,Vertex vnew)
		{
			if(vold == vertex[0])
			{
				vertex[0]=vnew;
			}
			else if(vold == vertex[1])
			{
				vertex[1]=vnew;
			}
			else{
				vertex[2]=vnew;
			}
			vold.face.Remove(this);
			vnew.face.Add (this);

			for(int i = 0 ; i < 3 ; i++)
			{
				vold.RemoveIfNonNeighbour(vertex[i]);
				vertex[i].RemoveIfNonNeighbour(vold);
			}
			
			for(int i = 0 ; i < 3 ; i++)
			{
				for(int j = 0 ; j < 3 ; j++)
				{
				    if(i!=j)
					{
						if(!vertex[i].neighbour.Contains(vertex[j]))
						{
							vertex[i].neighbour.Add(vertex[j]);
						}
					}
				}
			}
			ComputeNormal();
		}
	}

	private class Vertex
	{
		public Vector3 position;
		public List <Triangle> face;
		public List <Vertex> neighbour;

		public int id;

		public float cost;

		public Vertex collapse;

		private bool? _isBorder;
		
		public Vertex(Vector3 vec,int _id)
		{
			position = vec;
			id = _id;
			neighbour = new List<Vertex>();
			face = new List<Triangle>();
		}

		public void RemoveVertex()
		{
			while(neighbour.Count>0)
			{
				neighbour[0].neighbour.Remove(this);
				neighbour.Remove(neighbour[0]);
			}
		}

		/// <summary>
		/// Computed on first read and then reused; later collapses do not recompute it.
		/// </summary>
		public bool IsBorder
		{
			get
			{
				if(_isBorder.HasValue == false)
				{
					_isBorder = IsABorderVertex(this);
				}
				return _isBorder.Value;
			}
		}
		
		/// <summary>
		/// A vertex counts as border when some edge to a neighbour is used by exactly one of its
		/// faces.
		/// </summary>
		private static bool IsABorderVertex(Vertex v)
		{
			for(int i = 0 ; i < v.neighbour.Count ; i++)
			{
				int num_faces=0;
				
				for(int j = 0 ; j < v.face.Count ; j++)
				{
					if(v.face[j].HasVertex(v.neighbour[i]))
					{
						num_faces++;
					}
				}				
				if(num_faces==1)
				{
					return true;
				}
			}
			return false;
		}

		public void RemoveIfNonNeighbour(Vertex v)
		{
			// removes V from list of neighbours if V is not in Face list
			
			if(!neighbour.Contains(v)) return;
			for(int i=0;i<face.Count;i++)
			{
				if(face[i].HasVertex(v))
				{
					return;
				}
			}
			neighbour.Remove(v);
		}
		
	}

	/// <summary>
	/// Static, so these are shared by every ProgMesh instance; each CalculatePM call replaces them
	/// with a fresh graph.
	/// </summary>
	private static List<Triangle> triangles = new List<Triangle>();

	private static List<Vertex> vertices = new List<Vertex>();

	public int render_num = 0;
	public bool Calculated = false;
	public bool Calculating = false;
	public int VerticesTotal;

	private Vector3[] origvertices;

	private Vector3[] orignormals;

	private int[] origtriangles;
	
	private Vector3[] sharedvertices;
	
	private Vector3[] sharednormals;

	private int[] sharedtriangles;

	/// <summary>
	/// After CalculatePM, order maps a welded id to its rank, which is its removal position counted
	/// from the end. For each rank, map gives the rank of the vertex it collapsed into, or 0 if it
	/// had none.
	/// </summary>
	private int[] map;
	private int[] order;
	public Vector3[] finalvertices;
	public Vector3[] finalnormals;
	public int[] finaltriangles;

	private static bool deleted(Triangle t)
	{
		if(t.deleted)
			return true;
		return false;
	}

	/// <summary>
	/// Cost is edge length times a curvature in 0..1. For each face of u, take the smallest (1 -
	/// dot)/2 against the faces on edge uv, then take the largest of these values. Coplanar faces
	/// give 0, and a face at right angles gives 0.5, so an edge of length 2 costs 1. With no shared
	/// faces the curvature stays 1, and border vertices with more than one face on the edge are
	/// forced to 1.
	/// </summary>
	private float ComputeEdgeCollapseCost(Vertex u,Vertex v)
	{	 
		int i,j;
		float edgelength = (v.position - u.position).magnitude;
		float curvature = 0;
		List<Triangle> sides = new List<Triangle>();
		
		for(i=0;i<u.face.Count;i++)
		{
			if(u.face[i].HasVertex(v))
			{
				sides.Add(u.face[i]);
			}
		}
		
		for(i = 0; i < u.face.Count; i++)
		{
			float mincurv=1;
			for(j = 0 ; j < sides.Count ; j++)
			{
				float dotprod = Vector3.Dot (u.face[i].normal, sides[j].normal);
				mincurv = Mathf.Min(mincurv,(1-dotprod)/2.0f);
			}
			curvature = Mathf.Max(curvature,mincurv);
		}
		
		if(u.IsBorder && sides.Count > 1)
		{
			curvature = 1;
		}
		return edgelength * curvature;
	}

	/// <summary>
	/// Real costs are never negative, so an isolated vertex's -0.01 makes MinimumCostEdge remove it
	/// next, with no target.
	/// </summary>
	private void ComputeEdgeCostAtVertex(Vertex v)
	{
		if(v.neighbour.Count==0)
		{
			v.collapse = null;
			v.cost = -0.01f;
			return;
		}
		v.cost = 1000000;
		v.collapse = null;

		for(int i=0;i<v.neighbour.Count;i++)
		{
			float c = ComputeEdgeCollapseCost(v,v.neighbour[i]);
			if(c<v.cost)
			{
				v.collapse = v.neighbour[i];
				v.cost = c;
			}
		}
	}

	private void ComputeAllEdgeCollapseCosts()
	{

		for(int i=0;i<vertices.Count;i++)
		{
			ComputeEdgeCostAtVertex(vertices[i]);
		}
	}

	/// <summary>
	/// Faces holding both u and v are deleted, the rest are re-pointed to v, u leaves the graph,
	/// and u's former neighbours get fresh costs. The faces are walked backwards because
	/// ReplaceVertex removes them from u.face.
	/// </summary>
	private void Collapse (Vertex u, Vertex v)
	{
		if(v==null)
		{
			u.RemoveVertex();
			vertices.Remove(u);
			return;
		}

		int i;
		List<Vertex> toUpdateList = new List<Vertex>();
		for(i = 0 ; i < u.neighbour.Count ; i++)
		{
			toUpdateList.Add (u.neighbour[i]);
		}
		for(i=u.face.Count-1; i>=0 ; i--)
		{
			if(u.face[i].HasVertex(v))
			{
				(u.face[i]).deleted = true;
			}
		}
		
		// The deleted faces are copied out first, because RemoveTriangle also edits u.face.
		List<Triangle> toBeDeletedFaceList = u.face.FindAll (deleted);
		
		foreach(Triangle f	in toBeDeletedFaceList)
		{
			f.RemoveTriangle();
		}
		
		for(i = u.face.Count-1 ; i >=0 ; i--)
		{
			u.face[i].ReplaceVertex(u,v);
		}
		
		u.RemoveVertex();
		vertices.Remove(u);
		
		for(i=0; i<toUpdateList.Count ; i++)
		{
			ComputeEdgeCostAtVertex(toUpdateList[i]);
		}
	}


	/// <summary>
	/// Linear scan in which ties go to the earliest vertex; it is only called while vertices is
	/// non-empty.
	/// </summary>
	private Vertex MinimumCostEdge()
	{
		int i;
		Vertex mn=vertices[0];
		for(i=0;i<vertices.Count;i++)
		{
			if(vertices[i].cost<mn.cost)
			{
				mn = vertices[i];
			}
		}
		return mn;
	}
	
	public void CalculatePM(Mesh mesh)
	{
		Calculated = false;
		origvertices = mesh.vertices;
		orignormals = mesh.normals;
		origtriangles = mesh.triangles;
		int i, j, l;
		int foundindex = -1;
		Triangle t;
		int vertexcount ,trianglevetcount ;
		Vertex v;
		 
        Vector3 position, normal;
        int triindex;
		int[] tris = mesh.triangles;
        
        List<Vector3> sharedv = new List<Vector3>();
        List<Vector3> sharedn = new List<Vector3>();

		// Welds corners whose positions are exactly equal and keeps the first normal seen. The
		// cost grows with the square of the corner count.
		for(i = 0; i < tris.Length; i++)
		{
			triindex = tris[i];
			position = origvertices[triindex];
			normal = orignormals[triindex];
			l = sharedv.Count;
			foundindex = -1;

			for(j = 0 ; j < l ; j++)
			{
				if(sharedv[j] == position)
				{
					foundindex = j;
					break;
				}
			}

			if(foundindex != -1)
			{
				tris[i] = foundindex;
				continue;
			}

			tris[i] = l;
			sharedv.Add(position);
			sharedn.Add(normal);
		}
		sharedtriangles = tris;
		sharedvertices = sharedv.ToArray();
		sharednormals = sharedn.ToArray();
		vertexcount = sharedvertices.Length;
		trianglevetcount = sharedtriangles.Length;
		vertices = null;
		map = new int[sharedvertices.Length];
		order = new int[sharedvertices.Length];
		vertices = new List<Vertex>();
		for(i=0;i<vertexcount;i++)
		{
			v = new Vertex(sharedvertices[i],i);
			vertices.Add (v);
		}
		
		triangles = null;
		triangles = new List<Triangle>();
		for(i = 0 ; i < trianglevetcount ; i=i+3)
		{	
			t = new Triangle(vertices[sharedtriangles[i]],vertices[sharedtriangles[i+1]],vertices[sharedtriangles[i+2]]);
			triangles.Add (t);
		}
		ComputeAllEdgeCollapseCosts();
		// The first vertex removed gets rank count-1 and the last gets rank 0. For example, with 4
		// vertices, if id 2 goes first toward id 0, then order[2]=3 and map[3]=0 (an id). Once id
		// 0 is later ranked 1, the next loop rewrites map[3] to 1.
		while(vertices.Count>0)
		{
			Vertex mn = MinimumCostEdge();
			order[mn.id] = vertices.Count-1;
			map[vertices.Count-1] =  mn.collapse != null ? mn.collapse.id : -1;
			Collapse(mn,mn.collapse);
		}
		// A target is still present when its source is removed, so it always ranks lower, and this
		// is what lets the chain in Map end.
		for(i = 0; i < map.Length;i++)
		{
			map[i] = map[i] == -1 ? 0 : order[map[i]];
		}
		PermuteVertices ();
		Calculated = true;
		VerticesTotal = sharedvertices.Length;
		render_num = VerticesTotal;
	}

	/// <summary>
	/// Follows collapse targets from rank a until it reaches one kept when mx vertices are shown.
	/// Each step lowers the rank, and an mx of 0 or less sends everything to 0.
	/// </summary>
	private int Map(int a, int mx)
	{
		if (mx <= 0)
			return 0;
		while(a >= mx)
		{
			a = map[a];
		}

		return a;
	}

	/// <summary>
	/// Moves each welded vertex and normal to the index equal to its rank, and rewrites triangle
	/// corners the same way, so the first n entries are the n longest-surviving vertices.
	/// </summary>
	private void PermuteVertices()
	{
		List<Vector3> prmvertices = new List<Vector3>();
		List<Vector3> prmnormals = new List<Vector3>();

		if(order.Length == sharedvertices.Length)
		{
			for(int i = 0; i < sharedvertices.Length ; i++)
				{																												
					prmvertices.Add (sharedvertices[i]);				
					prmnormals.Add (sharednormals[i]);
				}

			for(int i = 0; i < sharedvertices.Length ; i++)
				{																												
					sharedvertices[order[i]] = prmvertices[i];				
					sharednormals[order[i]] = prmnormals[i];
				}
			
			for(int i = 0 ; i < origtriangles.Length ; i=i+3)
			{
					sharedtriangles[i] = order[sharedtriangles[i]];
					sharedtriangles[i+1] = order[sharedtriangles[i+1]];
					sharedtriangles[i+2] = order[sharedtriangles[i+2]];
				}
			}

	}

	/// <summary>
	/// With 1000 welded vertices, a ratio of 40 gives RoundToInt(400.0) = 400.
	/// </summary>
	public void UpdateMesh(float ratio)
	{
		UpdateMesh (Mathf.RoundToInt (sharedvertices.Length * (ratio*0.01f)));
	}

	/// <summary>
	/// Drops any triangle whose mapped corners coincide. The output has numtorender slots, and
	/// slots that no kept triangle uses stay zero. An empty welded mesh leaves the previous output
	/// untouched.
	/// </summary>
	public void UpdateMesh(int numtorender)
	{
		Calculating = true;
		render_num = numtorender;
		if(map.Length != 0)
		{
		
			List<int> newtris = new List<int>();

			for(int i=0; i < sharedtriangles.Length ; i=i+3)
				{
					int s1 = Map(sharedtriangles[i],render_num);
					int	s2 = Map(sharedtriangles[i+1],render_num);
					int	s3 = Map(sharedtriangles[i+2],render_num);

					if(s1 !=s2 && s2 != s3 && s3 != s1)
					{
						newtris.Add(s1);
						newtris.Add(s2);
						newtris.Add(s3);
					}

				}
		
			finaltriangles = newtris.ToArray();
			finalvertices = null;
			finalvertices = new Vector3[render_num];
			finalnormals = null;
			finalnormals = new Vector3[render_num];

			for(int i = 0 ; i < finaltriangles.Length ; i++)
			{
				finalnormals[finaltriangles[i]] = sharednormals[finaltriangles[i]];
				finalvertices[finaltriangles[i]] = sharedvertices[finaltriangles[i]];
			}

		}
		Calculating = false;
	}
}
