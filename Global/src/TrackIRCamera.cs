// Stand-in for the TrackIR head tracker reader: the tracker is a device whose library is not here, so this reports no tracker and leaves the camera where it is.
using UnityEngine;

/// <summary>
/// Would move and turn m_transformObject with the player's head. PlayerOptions sets what it drives
/// and whether translation and rotation are used; with no tracker there is nothing to apply.
/// </summary>
public class TrackIRCamera : MonoBehaviour
{
	public Transform m_transformObject;
	public bool m_useTranslation = true;
	public bool m_useRotation = true;

	void OnEnable()
	{
		Utils.U3DP_Debug(Utils.DebugType.Warning, "No head tracker found: TrackIR does not move the camera.", 5);
	}
}
