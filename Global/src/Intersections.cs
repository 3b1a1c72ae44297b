/*
 * Tests a ray against a triangle by intersecting it with the triangle's plane and then checking
 * the hit point against each edge, and includes a self-test that logs an error for each failed
 * case.
 */
using UnityEngine;
public class Intersections {
    public Intersections()
    {
    }
	
	/// <summary>
	/// Returns false when the ray is parallel to the plane or when the hit lies outside any edge;
	/// distance is set to t even if an edge test then fails. Points on an edge or a vertex count as
	/// inside, because only negative tests reject.
	/// </summary>
	public static bool RayTriangle(Vector3 rayOrig,Vector3 rayDir,Vector3 v0,Vector3 v1, Vector3 v2, out float distance)
	{
		distance = 0;
		Vector3 u = v1 - v0;
		Vector3 v = v2 - v0;
		Vector3 n = Vector3.Cross(u,v);
		float denom = Vector3.Dot(n,rayDir);
		if(Vector3.Dot(n,rayDir) == 0)
		    //Line in plane
	        return false;
		
		float d = -Vector3.Dot(n,v0);
		float t = - (Vector3.Dot(n,rayOrig) + d) / denom;
		distance = t;
		
		//Intersection
	    Vector3 I = rayOrig + rayDir * t;
	    Vector3 w = I - v0;
		
	    // With n = u × v, a non-negative dot of n with u × w puts the point on the same side of
	    // edge v0v1 as v2. The next two tests do the same for the other edges.
	    float test = Vector3.Dot(n,Vector3.Cross(u,w));
	    if(test < 0)
	 	    return false;
	    //I OUTSIDE t1v0v1

	    Vector3 wu = I - v1;
	    Vector3 vu = v2 - v1;
	    test = Vector3.Dot(n,Vector3.Cross(vu,wu));
	    if(test < 0)
	            return false;
	    //I OUTSIDE t1v1v2

	    Vector3 wv = I - v2;
	    Vector3 uv = v0 - v2;
	    test = Vector3.Dot(n,Vector3.Cross(uv,wv));
	    if(test < 0)
	            return false;
		
		return true;
	}
	
	public static void UT_RayTriangle()
	{
	    Vector3 v0 = new Vector3(0,0,0);
	    Vector3 v1 = new Vector3(0,1,0);
	    Vector3 v2 = new Vector3(1,0,0);
			
		float distance;
	    // The triangle normal is (0,0,-1). Here denom = 1, t = 1, and the hit at (0.25,0.25,0) is
	    // inside.
	    if(!RayTriangle(new Vector3(0.25f,0.25f,1),new Vector3(0,0,-1),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 1a Failed.");
		
	    if(!RayTriangle(new Vector3(0.25f,0.25f,-1),new Vector3(0,0,1),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 1b Failed.");
		
	   // The hit at (0.5,0.5,0) lies on edge v1v2, where the edge test gives exactly 0 and passes.
	   if(!RayTriangle(new Vector3(0,0,-1),new Vector3(0.5f,0.5f,1),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 1c Failed.");
		
		if(!RayTriangle(new Vector3(0f,0f,1),new Vector3(0,0,-1),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 2 Failed.");
		
		if(!RayTriangle(new Vector3(0.25f,0f,1),new Vector3(0,0,-1),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 3 Failed.");
		
		// A direction along x is parallel to the plane, so denom is 0 and the call must return
		// false.
		if(RayTriangle(new Vector3(0,0f,1),new Vector3(-1,0,0),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 4a Failed.");
		
		if(RayTriangle(new Vector3(0f,0f,0),new Vector3(-1,0,0),v0,v1,v2,out distance))
			Debug.LogError("UT_RayTriangle Test 4b Failed.");
		

	}
}
