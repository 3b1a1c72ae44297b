/*
 * Gives each derived behaviour lazy access to the nearest ImporterParams. On first use, the Params
 * getter searches this object and then each ancestor, and caches the result in m_ip. When none
 * exists, it logs an error and adds an empty ImporterParams to this object, so later calls reuse
 * that one.
 */
using UnityEngine;
using System.Diagnostics;


// ================================================================================================
// BxBehaviour
// ================================================================================================
public class BxBehaviour : MonoBehaviour
{
	[SerializeField]
    protected ImporterParams m_ip = null;
	
    public ImporterParams Params
	{
		get
		{
			if (m_ip == null)
			{
				m_ip = FindParamsScript();
			}
			return m_ip;
		}
	}

	private ImporterParams FindParamsScript()
	{
		// Explore current, parent and grandparents transforms until
		//  a transform with ImporterParams script attached
		GameObject go = gameObject;
		while (go != null)
		{
			ImporterParams ip = go.GetComponent<ImporterParams>();
			if (ip != null)
			{
				return ip;
			}
			
			try
			{
				// At the root, parent is null and this access throws; the catch ends the walk.
				go = go.transform.parent.gameObject;
			}
			catch
			{
				go = null;
			}
		}
		
		UnityEngine.Debug.LogError("unable to find ImporterParams for " + gameObject.name);
		return gameObject.AddComponent<ImporterParams>();
	}
}
