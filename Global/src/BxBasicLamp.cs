/*
 * Fades a lamp's material and optional child light between an unlit and a lit colour. Start takes
 * both colours from the imported lamp data or, without it, from the halo light's colour at two
 * brightnesses, then applies the LED tint, light range and render mode from the importer params.
 * SetState, OverrideState and SetValue each set a target level m_rt and either jump m_r to it or
 * let Update step toward it over m_onTime or m_offTime seconds. UpdateState turns m_r into colour
 * and light intensity.
 */
using UnityEngine;

// ================================================================================================
// BxBasicLamp
// ================================================================================================
public class BxBasicLamp : BxActivable
{
    /** @name Parameters 
		*	Runtime parameters */
    //@{

    public  Color	m_tint = new Color(1f, 1f, 0.8f);

    //@}

    /** @name Custom editor */
    //@{
    public	float	m_onTime	= .02f;
    public	float	m_offTime	= .02f;
    //@}

    //--------------------------------------------
    // VARIABLES
    //--------------------------------------------
    protected	Light	m_halo;					// GameObject owned Halo (if any)
    protected	float	m_rt;					// Real target, final value
    private		bool	m_animate	= true;		// true until final value reached
    protected	float	m_r			= 1;		// 1 if on, 0 if off

	protected FP_Lamp fpImport;
	
	public Color m_lit;
	public Color m_unlit;


	public BxBasicLamp() : base()
	{
		
	}

	public override void Start()
	{
		try
		{
			// With no first child, GetChild throws, and the catch then treats the lamp as having
			// no halo.
			m_halo = transform.GetChild(0).gameObject.light;
		}
		catch
		{
			m_halo = null;
		}
		
		float alpha = (renderer) ? renderer.material.color.a : 1.0f;
		
		fpImport = (FP_Lamp)gameObject.GetComponent("FP_Lamp");
		bool continuous_blink = false;
		if(fpImport == null)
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
			m_lit = fpImport.lit;
			m_unlit = fpImport.unlit;
			m_blinkInterval = fpImport.blink_interval;
            m_blinkPattern = fpImport.blink_pattern;
			// Only blink_state 3 starts blinking, and it does so after base.Start has run.
			continuous_blink = (fpImport.blink_state == 3);
		}
		
		m_lit.a = alpha;
		m_unlit.a = alpha;
		
		// The LED parameter sets the tint to white, so the lit and unlit colours are used
		// unchanged.
		if (Params.Contains("LED"))
		{
			m_tint = Color.white;
		}

		// Adjust halo properties
		float	r = Params.GetFloat("Range", -1);
		// The default of -1 leaves the light's range alone; only a positive Range is applied.
		if (r > 0 && m_halo)
		{
			m_halo.range = r;
		}
		
		if (m_halo)
		{
			string rm = Params.Get("RenderMode", string.Empty);
			
			if (rm == "Pixel")	m_halo.renderMode = LightRenderMode.ForcePixel;
			if (rm == "Vertex")	m_halo.renderMode = LightRenderMode.ForceVertex;
		}
		
		base.Start();
		
		if (continuous_blink)
		{
			StartBlinking();
		}
	}


	// setState called only if state actually changes
    public override void SetState(bool b)
	{
		// Repeating the current state returns before the base is told anything.
		if (b == m_state) return; 	// nothing to do
		
		base.SetState(b);		// STEP do not forget

		// In override mode the visual level is not changed here.
		if (m_overrideMode)	return;

		OverrideState(m_state);
	}



	// OverrideState
	public override void OverrideState(bool b)
	{
		m_rt = b ? 1 : 0;
		// Fades only when the move toward the target has a positive duration; a zero on or off
		// time snaps m_r to the target at once.
		m_animate = (m_rt > m_r && m_onTime > 0) || (m_rt < m_r && m_offTime > 0);
		if (!m_animate)
		{
			m_r = m_rt;
		}
		UpdateState();
	}



    // SetValue
	public override void SetValue(int v)
	{
		base.SetValue(v);
		// The value maps to a level in eighths: 8 is fully lit and 4 gives 0.5. Levels above 1 are
		// clamped in UpdateState.
		m_rt = m_value / 8.0f;
		m_animate = (m_rt > m_r && m_onTime > 0) || (m_rt < m_r && m_offTime > 0);
		if (!m_animate)
		{
			m_r = m_rt;
		}
		UpdateState();
	}


	void	Update()
	{
		// Early aborts
		if (!m_animate) return;
		// Paused time skips the fade, which also avoids dividing by a zero time scale below.
		if (Time.timeScale == 0) return;

		if (m_rt > m_r)
		{
			// The rate is one level per m_onTime real seconds, so a full 0-to-1 fade takes
			// m_onTime; e.g. 0.02 s is about two frames at 100 fps.
			m_r += Time.deltaTime / Time.timeScale / m_onTime;
			// Clamping to the target stops overshoot, so m_animate turns false and the fade ends.
			if (m_r > m_rt) m_r = m_rt;
		}
		else if (m_rt < m_r)
		{
			m_r -= Time.deltaTime / Time.timeScale / m_offTime;
			if (m_r < m_rt) m_r = m_rt;
		}
		m_animate = m_r != m_rt;
		UpdateState();
	}

	protected virtual void UpdateState()
	{
		// Internal state
		float i = Mathf.Clamp01(m_r);

		// Compute lit color
		Color c = Color.Lerp(m_unlit, m_lit, i);
		// The tint multiplies every channel, alpha included.
		c *= m_tint;

		if (m_halo != null)
		{
			m_halo.enabled = i > 0;
			// Light intensity runs from 0 to 8, and the light is disabled at level 0.
			m_halo.intensity = 8 * i;
			m_halo.color = c;
		}

		// LED state
		if (gameObject.renderer != null)
		{
			// The same colour goes to both the _Color and _Emission properties.
			gameObject.renderer.material.SetColor("_Color", c);
			gameObject.renderer.material.SetColor("_Emission", c);
		}
	}
}
