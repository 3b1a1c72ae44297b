/*
 * Stores surface settings: collision, hit events, material type and playfield flag.
 */
using UnityEngine;

public class FP_Surface : MonoBehaviour {

	public bool Collidable = false;
	public bool GenerateHitEvent = false;
	public int MaterialType = 0;
	public bool SurfaceIsPlayfield=false;
}
