/*
 * Stores wall collision, hit event and material type settings, off or zero by default.
 */
using UnityEngine;

public class FP_Wall : MonoBehaviour {

	public bool Collidable = false;
	public bool GenerateHitEvent = false;
	public int MaterialType = 0;
}
