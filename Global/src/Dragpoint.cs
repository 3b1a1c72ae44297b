using UnityEngine;

/// <summary>
/// One point of a shape outline read from the table description: its position and the flags the
/// table builders read (smooth, ramp end point, slingshot, single leaf, wire ramp guides, ring).
/// </summary>
public class Dragpoint
{
	public float xPosition;
	public float yPosition;
	public float zPosition;
	public bool selected;
	public bool smooth;
	public bool end_point;
	public bool sligshot;
	public bool isleaf;
	/// <summary>
	/// Index of the point in the outline as read, for points that carry a single leaf; -1
	/// otherwise.
	/// </summary>
	public int original_pt_number = -1;
	public bool left_guide;
	public bool left_upper_guide;
	public bool right_guide;
	public bool right_upper_guide;
	public bool top_guide;
	public int ringtype;
	public FullCollider_Enum.MagnetOrBoolean magnet = FullCollider_Enum.MagnetOrBoolean.Off;

	public Dragpoint()
	{
	}

	public Dragpoint(float x, float y, float z)
	{
		xPosition = x;
		yPosition = y;
		zPosition = z;
	}

	public Dragpoint(bool isSelected, float x, float y, float z, bool isSmooth, bool isSlingshot, bool isLeaf, bool isEndPoint, bool leftGuide, bool rightGuide, FullCollider_Enum.MagnetOrBoolean magnetOrBoolean)
	{
		selected = isSelected;
		xPosition = x;
		yPosition = y;
		zPosition = z;
		smooth = isSmooth;
		sligshot = isSlingshot;
		isleaf = isLeaf;
		end_point = isEndPoint;
		left_guide = leftGuide;
		right_guide = rightGuide;
		magnet = magnetOrBoolean;
	}

	public Vector3 ToVector3()
	{
		return new Vector3(xPosition, yPosition, zPosition);
	}

}
