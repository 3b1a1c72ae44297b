using UnityEngine;
public class BxVPMDMD : BxBasicDMD
{
	protected VPinMameTypeLib.Controller m_Controller = null;
	// Use this for initialization
	public void LinkToController(VPinMameTypeLib.Controller c)
	{
		m_Controller = c;
	}
	
	/// <summary>
	/// Rebuilds the pinned pixel buffer when the controller reports a new DMD size, so the next
	/// pixel copy matches the buffer.
	/// </summary>
	protected void checkTextureChange()
	{
		if(m_Controller == null)
			return;
		if(m_W == m_Controller.DmdWidth && m_H == m_Controller.DmdHeight)
			return;
		
		//pixmapping is normally defined on game startup so we need to update the arrays when they have changed
		if (m_PixelsHandle.IsAllocated)
			m_PixelsHandle.Free();
		initTexture(m_Controller.DmdWidth, m_Controller.DmdHeight);
		Utils.U3DP_Debug(Utils.DebugType.Log,"DMD Texture resized to " + m_W + " by " + m_H + " pixels.",10);
	}
	
	public override void updateTexture()
	{
		if(m_Controller == null)
			return;
		
		checkTextureChange();
		// A positive return means the pixels changed; only then is the texture uploaded.
		if(m_Controller.get_updateDmdPixels(m_PixelsHandle.AddrOfPinnedObject(), m_W,m_H) > 0)
		{
			m_Texture.SetPixels(m_Pixels,0);
			m_Texture.Apply();		
		}
	}
}
