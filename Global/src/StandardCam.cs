/*
 * Plain data record for one camera, holding a standard and a custom_ copy of each position
 * setting; the tuner edits these fields by name.
 */
using System;

public class StandardCam
{

	public int id;
	public string Name;
	public string Type;
	public bool Standard;
	public bool Custom;
	public float PosY = 1000;
	public float PosZ = 1500;
	public float TargetPosZ;
	public float TargetMinPosZ;
	public float TargetMaxPosZ;
	public float KeepAtDistance;
	public float custom_PosY = 1000;
	public float custom_PosZ = 1500;
	public float custom_TargetPosZ;
	public float custom_TargetMinPosZ;
	public float custom_TargetMaxPosZ;
	public float custom_KeepAtDistance;
}
