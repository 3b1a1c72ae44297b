/*
 * Bumper cap lamp whose colours, flash flag and fade times come from the FP_Bumper on the parent.
 * Start splits the blink interval evenly between fade-on and fade-off time and begins off.
 * AutoLight, called on a kick, lights the lamp and switches it off again half an interval later.
 */
using UnityEngine;

public class BxBumperLamp : BxBasicLamp
{
    public FP_Bumper fpImportB;

	public	bool							m_flashWhenHit = false;
	public float m_BlinkInterval = 0.150f;

	public BxBumperLamp() : base()
	{
	}

	/// <summary>
	/// Replaces the lamp setup without calling base.Start, so importer params and blinking from
	/// BxBasicLamp are not applied.
	/// </summary>
	public override void Start()
	{
		float alpha = (renderer) ? renderer.material.color.a : 1.0f;
		
		m_halo = transform.GetChild(0).gameObject.light;
		
		fpImportB = (FP_Bumper)transform.parent.GetComponent("FP_Bumper"); // bumper
		if(fpImportB == null)
		{
			// try to derive from halo color
			if (m_halo != null)
			{
				HSBColor halo_color_hsb = HSBColor.FromColor(m_halo.color);
				halo_color_hsb.b = 0.7f;
				m_lit = halo_color_hsb.ToColor();
				halo_color_hsb = HSBColor.FromColor(m_halo.color);
				halo_color_hsb.b = 0.1f;
				m_unlit = halo_color_hsb.ToColor();
			}
		}
		else
		{
			m_lit = fpImportB.lit;
			m_unlit = fpImportB.unlit;
			m_flashWhenHit = fpImportB.flash_when_hit;
			// blink_interval is in milliseconds; 150 gives 0.15 s, so each fade takes 0.075 s.
			m_BlinkInterval = ((float)fpImportB.blink_interval) * 0.001f;
		}
		
		m_onTime = m_BlinkInterval * 0.5f;
		m_offTime = m_BlinkInterval * 0.5f;
		m_lit.a = alpha;
		m_unlit.a = alpha;
		
		SetState(false);
	}

	public void	AutoLight()
	{
		if(!m_flashWhenHit) return;

		SetState(true);
		// Scaling the delay by timeScale makes the off come half an interval later in real time.
		Invoke("ShutDown", m_BlinkInterval * Time.timeScale * 0.5f);
	}
	
	void	ShutDown()
	{
		SetState(false);
	}
}
