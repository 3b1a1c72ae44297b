using UnityEngine;

public class BxVPMSegments : BxVPMDMD {
	public string[] m_objects;

	public override void updateTexture()
	{
		if(m_Controller == null)
			return;
		
		checkTextureChange();
		if(m_Controller.get_updateDmdPixels(m_PixelsHandle.AddrOfPinnedObject(), m_W,m_H) > 0)
		{
			m_Texture.SetPixels(m_Pixels,0);
			m_Texture.Apply();	
			// Every name must exist in the scene or
			// Find returns null.
			for(int i = 0; i < m_objects.Length; i++)
			{
				GameObject.Find(m_objects[i]).gameObject.renderer.material.mainTexture = m_Texture;
			}
		}
	}
}
