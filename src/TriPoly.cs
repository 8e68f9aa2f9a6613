/*
 * Triangulates a simple polygon given as 3D points by ear clipping. Patch resets state and calls
 * Main, which projects the points onto the two axes of largest extent. Triangulation then cuts off
 * ears, using Area to fix the walking direction and Snip with _insideTriangle to test each ear.
 * The result is a flat list of index triples into the input points, or {-1} on failure.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriPoly {

	private List<int>  mIndices = new List<int>();

	private Vector3[] mInputPoints;
	private Vector3[] mPoints;
	private int[] Indices;

	private int[] V ;

	public int[] Patch(Vector3[] Points)
	{
		mInputPoints = Points;
		// Each call starts afresh; fewer than three points give the single entry -1.
		mIndices.Clear();
		Indices = new int[] {-1};
		Main ();
		return Indices;
	}
	

	private bool Main ()
	{			
		bool success = false;
		if(mInputPoints != null)
		{
			if(mInputPoints.Length>2)
			{
				//Discard the lowest axis
				success = true;

				Vector3 v1 = mInputPoints[0];
				Vector3 v2 = mInputPoints[0] ;
				for(int i =  0; i < mInputPoints.Length ; i++)
				{
					Vector3 v = mInputPoints[i];
				
					if(v.x < v1.x)
						v1.x = v.x;
					if(v.y < v1.y)
						v1.y = v.y;
					if(v.z < v1.z)
						v1.z = v.z;

					if(v.x > v2.x)
						v2.x = v.x;
					if(v.y > v2.y)
						v2.y = v.y;
					if(v.z > v2.z)
						v2.z = v.z;
				}
				float dx = (v2.x - v1.x);
				float dy = (v2.y - v1.y);
				float dz = (v2.z - v1.z);

				int axis1 ;
				int axis2 ;
				int axis3 ;

				// Axes are sorted by extent with the largest first, and the smallest one is left
				// out of x and y. For example, dx=4, dy=1, dz=2 pick axes 0, 2, 1, so each point
				// becomes (x, z, y).
				if(dx >= dy && dx > dz)
				{
					axis1 = 0;
					if(dy > dz)
					{
						axis2 = 1;
						axis3 = 2;
					}
					else
					{
						axis2 = 2;
						axis3 = 1;
					}
				}

				else if(dy > dx && dy > dz)
				{
					axis1 = 1;
					if(dx > dz)
					{
						axis2 = 0;
						axis3 = 2;
					}
					else
					{
						axis2 = 2;
						axis3 = 0;
					}
				}
				else
				{
					axis1 = 2;
					if(dx > dy)
					{
						axis2 = 0;
						axis3 = 1;
					}
					else
					{
						axis2 = 1;
						axis3 = 0;
					}
				}
				mPoints = new Vector3[mInputPoints.Length];
				Vector3 pt = new Vector3();
				for(int i = 0 ; i < mInputPoints.Length ; i++)
				{
					pt = mInputPoints[i];
					mPoints[i] = new Vector3(pt[axis1],pt[axis2],pt[axis3]);
				}

				//Create Faces
				
				Triangulation()	;
				// Fewer than three indices means no triangle was cut, which is reported the same
				// way as too few points.
				if(mIndices.Count > 2)
				{
					Indices = new int[mIndices.Count];
					for(int i = 0 ; i < mIndices.Count ; i++)
					{
						Indices[i] = mIndices[i];
					}
				}
				else
				{
					success = false;
					Indices = new int[1];
					Indices[0] = -1;
				}
			}
		}
		
		 return success;
	}

	private void Triangulation()
	{
		int n = mPoints.Length;
		
		V = new int[n];
		
		// A positive area means counter-clockwise order in the projected plane; otherwise V is
		// reversed, so the walk is always counter-clockwise.
		bool reverseV = false;
		if( 0.0f<Area() )
		{ int v;   
			for(v=0; v<n; v++)  V[v] = v;
		}
		else
		{   reverseV = true;
			int v;   
			for(v=0; v<n; v++)  V[v] = (n-1)-v;
		}
		
		int nv = n;
		// If no ear turns up within 2*nv tries, the loop stops and keeps the triangles found so
		// far.
		int count = 2*nv;   /* error detection */
		int index=0;
		int m = nv-1;
		for( ; nv>2; )
		{   // if we loop, it is probably a non-simple polygon 
			if( 0 >= (count--) )
			{   //** Triangulate: ERROR - probable bad polygon!
				
				// Finish
				return ;
			}
			
			int u = m;
			if (nv <= u) u = 0; /* previous */
			m = u+1;
			if (nv <= m) m = 0; /* new */
			int w = m+1;
			if (nv <= w) w = 0; /* next */
			if( Snip(u,m,w,nv,V) )
			{ 
				
				int a,b,c;
				a= V[u]; 
				b= V[m]; 
				c= V[w];
				
				// The indices refer to the input points, and each triangle turns the opposite way
				// to the input polygon.
				if(reverseV)
				{
					mIndices.Add(a);
					mIndices.Add(b);
					mIndices.Add(c);
				}
				else
				{
					mIndices.Add(c);
					mIndices.Add(b);
					mIndices.Add(a);
				}
				index ++;
				int s,t;
				// Removes the clipped middle vertex by shifting the rest down one place.
				for(s=m, t=m+1 ; t<nv ; s++,t++) V[s] = V[t]; nv--;
				// resest error detection Counter
				count = 2*nv;
			}
		}
	} 
	
	/// <summary>
	/// Shoelace sum over x and y; the unit square (0,0),(1,0),(1,1),(0,1) gives 2 * 0.5 = 1.
	/// </summary>
	private float Area ()
	
	{
		int m_numpoints = mPoints.Length;
		
		float ar = 0.0f;
		Vector3 v1,v2;
		for(int p=m_numpoints-1,q=0; q<m_numpoints; p=q++)
		{
			v1 = mPoints[p];
			v2 = mPoints[q];
			ar += v1.x*v2.y - v2.x*v1.y;
		}
		return (ar*0.5f);
	}
	
	/// <summary>
	/// An ear must be convex in the counter-clockwise walk, with a cross product above Epsilon so
	/// flat corners fail, and must contain no other remaining vertex.
	/// </summary>
	bool Snip(int u,int v,int w,int n,int[] V)
	
	{
		int p;
		Vector3 A = mPoints[V[u]];
		Vector3 B = mPoints[V[v]];
		Vector3 C = mPoints[V[w]];
		
		if ( Mathf.Epsilon > (((B.x - A.x)*(C.y - A.y)) - ((B.y - A.y)*(C.x - A.x))) )
			return false;
		for (p=0;p<n;p++)
		{
			if( (p == u) || (p == v) || (p == w) )
				continue;
			Vector3 P = mPoints[V[p]];
			if (_insideTriangle(A,B,C,P))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// P lies inside counter-clockwise ABC, or on one of its edges, when all three edge cross
	/// products are non-negative, so points on an edge also block the ear.
	/// </summary>
	private bool _insideTriangle(Vector3 A,Vector3 B,Vector3 C,Vector3 P)

	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
		
		ax = C.x - B.x;  ay = C.y - B.y;
		bx = A.x - C.x;  by = A.y - C.y;
		cx = B.x - A.x;  cy = B.y - A.y;
		apx = P.x - A.x;  apy = P.y - A.y;
		bpx = P.x - B.x;  bpy = P.y - B.y;
		cpx = P.x - C.x;  cpy = P.y - C.y;
		
		aCROSSbp = ax*bpy - ay*bpx;
		cCROSSap = cx*apy - cy*apx;
		bCROSScp = bx*cpy - by*cpx;
		
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
