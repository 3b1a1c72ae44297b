/*
 * Simulates a variable target that a ball pushes back. Init divides the travel length into evenly
 * spaced trigger depths. While in contact, the ball pushes the object along z by its velocity
 * divided by tension, and each newly passed depth closes the switch. Reaching the deepest depth
 * resets the tracking and starts a return to the original position. The switch opens whenever
 * there is no collision. Init must run before any collisions, because the depth tables are built
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

public class BxVariTarget : BxBasicSwitch
{
	private int m_actualpos;
	private FP_VariTarget fpImport = null;
	private Vector3 OriginalPos = Vector3.zero;
	private Vector3 PrevPos = Vector3.zero;
	private List<float> postab;
	private List<bool> posreached;
	private float distance;
	public float m_length = 91.5f;
	public int m_positions = 10;
	public int m_tension = 4;
	private bool replacing = false;
	private bool colliding = false;
	private Vector3 velocity;

	//is last triggered position
	public int lastpos = -1;


	// Use this for initialization
	public override void Start () {
		base.Start ();

		fpImport = (FP_VariTarget)gameObject.GetComponent ("FP_VariTarget");
		if (fpImport == null) 
		{
			Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to locate FP_VariTarget script for " + gameObject.name, 1);
			return;
		} 
		else
		{
			m_positions = fpImport.SwitchCount;
			// Adding 2 keeps the divisor at 2 or more when the imported tension is 0.
			m_tension = fpImport.Tension + 2;
		}
	}

	public void Init(float length, int switch_nb)
	{
		m_slot = switch_nb;
		m_length = length;
		OriginalPos = gameObject.transform.localPosition;
		PrevPos = gameObject.transform.localPosition;
		// Example: 91.5 mm over 10 positions gives 9.15 mm steps, so the depths run from the
		// original z down to z minus 82.35.
		distance = m_length / m_positions;
		postab = new List<float>();
		posreached = new List<bool>();
		for (int i=0;i < m_positions;i++){
			postab.Add(OriginalPos.z - i*distance);
			posreached.Add(false);
		}
	}

	public void Init(int switch_nb)
	{
		Init(m_length, switch_nb);
	}

	#region creating switching animation

	public override void OnCollisionEnter (Collision other)
	{
		colliding = true;
		velocity = other.relativeVelocity;
	}



	public override void OnCollisionExit (Collision other)
	{
		colliding = false;
	}
	private void OnCollisionStay(Collision other)
	{
		// Only motion into the target (z velocity below -1) pushes it, and never during the
		// return. For example, a z velocity of -20 with tension 4 translates it 5 units along its
		// own z axis.
		if(colliding && !replacing && velocity.z < -1f)
		{			
			gameObject.transform.Translate(new Vector3(0, 0, -velocity.z/m_tension), transform);
		}

		// fully compressed
		if(!replacing)
		{
			// At the deepest depth the switch closes, all reached flags clear and the return
			// begins.
			if(gameObject.transform.localPosition.z <= postab[m_positions-1])
			{
				SetState(true);
				replacing = true;
				
				for (int i=0;i < m_positions;i++){
					posreached[i]=false;
				}
				
				lastpos = -1;            
			}
		}
		//if switches not closed, test it 
		if(!replacing)
		{
			// Depths are passed in order: only the next unreached depth is tested, and only while
			// the object is deeper than it was last frame.
			if(gameObject.transform.localPosition.z < PrevPos.z && !posreached[lastpos+1])
			{
				if(gameObject.transform.localPosition.z < postab[lastpos+1])
				{
					posreached[lastpos+1] = true;
					lastpos++;
					SetState(true);
				}
			}
		}
	}

	void Update () {
		if(replacing)
		{
			// Moves back 5 units per frame and snaps to the original position once past it.
			gameObject.transform.Translate(new Vector3(0, 0, -5.0f),Space.Self);
			if(gameObject.transform.localPosition.z > OriginalPos.z)
			{
				gameObject.transform.localPosition = OriginalPos;
				replacing = false;
			}

		}
		// The switch opens on any frame without contact, so a closure lasts only while the ball
		// touches.
		if(!colliding)
		{
			SetState(false);
		}
		PrevPos = gameObject.transform.localPosition;
	}

	#endregion
}
