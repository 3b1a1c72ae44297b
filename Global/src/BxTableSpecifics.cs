/*
 * Declares an empty class that has only a no-argument constructor.
 */
using UnityEngine;
using Poly2Tri;

public class BxTableSpecifics
{
	public BxTableSpecifics ()
	{
	}

}
