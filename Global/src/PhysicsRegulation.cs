using UnityEngine;

/// <summary>
/// Physics regulation of the table (the options' physicsRegulationCB): while active, it keeps the
/// number of fixed physics steps per frame at most m_maxStepsPerFrame by lengthening the step, up
/// to m_maxStepFactor times the nominal one, when frames get slow, and shortens it back when they
/// are fast again. Turning it off restores the nominal step.
/// </summary>
public class PhysicsRegulation : MonoBehaviour
{
	public int m_maxStepsPerFrame = 4;
	public float m_maxStepFactor = 2f;

	private bool m_active = false;
	/// <summary>
	/// The step set by the physics settings; a change made by someone else becomes the new
	/// nominal step.
	/// </summary>
	private float m_nominalStep;
	private float m_lastStep;
	private float m_avgFrame;

	void Awake()
	{
		m_nominalStep = Time.fixedDeltaTime;
		m_lastStep = m_nominalStep;
		m_avgFrame = m_nominalStep;
	}

	public void SetActive(bool b)
	{
		if (b && !m_active)
		{
			m_nominalStep = Time.fixedDeltaTime;
			m_lastStep = m_nominalStep;
			m_avgFrame = m_nominalStep;
		}
		else if (!b && m_active)
		{
			Time.fixedDeltaTime = m_nominalStep;
		}
		m_active = b;
		Utils.U3DP_Debug(Utils.DebugType.Log, "Physics regulation " + (b ? "on" : "off"), 10);
	}

	void Update()
	{
		if (!m_active)
		{
			return;
		}
		if (!Mathf.Approximately(Time.fixedDeltaTime, m_lastStep))
		{
			m_nominalStep = Time.fixedDeltaTime;
		}
		// Smoothed over about ten frames so one slow frame does not change the step.
		m_avgFrame = Mathf.Lerp(m_avgFrame, Time.deltaTime, 0.1f);
		float step = Mathf.Clamp(m_avgFrame / Mathf.Max(m_maxStepsPerFrame, 1), m_nominalStep, m_nominalStep * m_maxStepFactor);
		Time.fixedDeltaTime = step;
		m_lastStep = step;
	}

	void OnDisable()
	{
		SetActive(false);
	}
}
