/*
 * Drop target that reacts to any collision by shifting itself along its local y by the collider's
 * full world-space height and reporting itself on. SetDropped(false) reverses the shift and
 * reports off. The Dropped flag guards both moves, so repeated calls never shift the target twice.
 */
using UnityEngine;

public class BxDropTargetSwitch : BxBasicSwitch
{
	public bool Dropped;
	public Vector3 Translation;

	public BxDropTargetSwitch() : base()
	{
	}

    public override void Start()
    {
        // Set in Start without calling base.Start; it is minus twice the collider's half-height,
        // so a collider 2 units tall gives (0,-2,0).
        Translation = new Vector3(0, -gameObject.GetComponent<Collider>().bounds.extents.y * 2, 0);
    }

	public override void OnCollisionEnter (Collision other)
	{
		SetDropped(true);
	}

	public override void OnCollisionExit (Collision other)
	{
	}

	public void		SetDropped(bool b)
	{
		if(b)
		{
			if(!Dropped)
			{
				gameObject.transform.Translate(-Translation);
			}
			Dropped = true;
		}
		else
		{
			if(Dropped)
			{
				gameObject.transform.Translate(Translation);
			}
			Dropped = false;
		}
		DoSetState(Dropped);
	}

	public static void	SetDropped(string dropTargetName, bool dropped)
	{
		try
		{
			// Any failure, such as no object with that name, is swallowed.
			GameObject.Find(dropTargetName).GetComponentInChildren<BxDropTargetSwitch>().SetDropped(dropped);
		}
		catch
		{
		}
	}
}
