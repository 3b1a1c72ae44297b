/*
 * Serializable lower and upper float bounds; their order is never checked.
 */
using UnityEngine;

[System.Serializable]
public class Limit  {

	public float lower;
	public float upper;
}
