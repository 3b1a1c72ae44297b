/*
 * Drives a slingshot kicker. When switched on, it first measures how hard the ball presses on one
 * of three contact switches, and ignores the activation if that force is below a threshold.
 * Otherwise it pushes the ball away from the struck edge and starts a rotation animation of the
 * kicker. While the animation runs, FixedUpdate keeps re-aiming the base colliders and reapplies
 * the push for any switch that still reports contact. Strength, edge geometry and sound are read
 * from FP_SRubber in Start.
 */
using UnityEngine;

public class BxSlingshotKick : BxSolenoid {

    public FP_SRubber fpImport;
    public static bool s_AutoKickSlingshotMode = false;
    public float m_strength = 4;	// force to apply

    public GameObject  m_collided;

    Transform m_before;
    Transform m_after;

    Transform m_bcol;
    Transform m_acol;

	protected Transform m_manualAnimRoot = null; // Transform of the element to be rotated
	protected float m_animMaxAngleTravel = 25.0f;		// Maximum angle travelled
	protected float m_animForwardDuration;				// Duration of forward motion
	protected float m_animBackwardDuration;				// Duration of backward motion
	protected Quaternion m_animStartRotation;			// Start position for the rotation animation
	protected bool m_animPlaying = false;				// True when playing a rotation animation
	protected float m_animTime = 0;					// Current animation time

    BxBasicSwitch bx_mid;
    BxBasicSwitch bx_before;
    BxBasicSwitch bx_after;

    public override void Start() {
        base.Start();
        // The three contact switches are found by fixed child paths: joint is the middle edge, and
        // beforebase and afterbase are the two side edges.
        bx_mid = (BxBasicSwitch)transform.FindChild("sling/sling_animated/Kicker/joint").gameObject.GetComponent("BxBasicSwitch");
        bx_before = (BxBasicSwitch)transform.FindChild("sling/sling_animated/Kicker/joint/beforebase").gameObject.GetComponent("BxBasicSwitch");
        bx_after = (BxBasicSwitch)transform.FindChild("sling/sling_animated/Kicker/joint/afterbase").gameObject.GetComponent("BxBasicSwitch");

      	m_manualAnimRoot = transform.FindChild ("sling/sling_animated/Kicker");
		if (m_manualAnimRoot) {
			// Rest rotation of the kicker; animation angles are applied relative to it, about
			// local X.
			m_animStartRotation = m_manualAnimRoot.localRotation;
		}

        fpImport = (FP_SRubber)gameObject.GetComponent("FP_SRubber");
        if( fpImport == null) {
			Utils.U3DP_Debug(Utils.DebugType.Error,"Unable to locate SRubber script for " + gameObject.name, 1);
		}

        m_strength = fpImport.Strength;

        m_before = fpImport.before.transform;
        m_after = fpImport.after.transform;
        m_bcol = fpImport.beforebase.transform;
        m_acol = fpImport.afterbase.transform;

		m_soundOn = null;
		if( fpImport.SlingshotSound != null )
		{
			m_soundOn = fpImport.SlingshotSound.clip;
		}
		else
		{
			m_soundOn = Global.Sound.GetDefaultSound("SlingshotOn");
		}
		m_soundOff = Global.Sound.GetDefaultSound("SlingshotOff");

		// Turned off so the on sound plays on every accepted kick, not only when the state
		// changes.
		m_soundActivationOnSwapOnly = false;
    }

    void LateUpdate() {

    }

    void FixedUpdate() {
   
		if (m_animPlaying && m_manualAnimRoot) {

			// Dividing by timeScale makes the animation run on unscaled time, so slow motion does
			// not stretch it.
			float fdelta = Time.fixedDeltaTime / Time.timeScale;

			m_animTime += fdelta;

			// Calculate new angle
			float newAngle = 0.0f;
			// The angle ramps from 0 to m_animMaxAngleTravel going forward, then back to 0. With
			// 0.1 s forward and 0.3 s back, t = 0.05 gives 12.5° and t = 0.25 gives (1 −
			// 0.15/0.3)·25 = 12.5°.
			if (m_animTime < m_animForwardDuration) {
				newAngle = m_animTime * m_animMaxAngleTravel / m_animForwardDuration;
			} else if (m_animTime < m_animForwardDuration + m_animBackwardDuration) {
				newAngle =  (1.0f - (m_animTime - m_animForwardDuration) / m_animBackwardDuration) * m_animMaxAngleTravel;
			} else {
				m_animPlaying = false;
				m_animTime = 0;
				newAngle = 0.0f;
			}
			
			// Set new local rotation
			m_manualAnimRoot.localRotation = m_animStartRotation * Quaternion.AngleAxis(newAngle, new Vector3(1.0f, 0.0f, 0.0f));
            m_animTime += fdelta / ( m_animForwardDuration + m_animBackwardDuration );

            m_bcol.LookAt(m_before.position);
            m_acol.LookAt(m_after.position);

            CollisionResponse();
		}

    }

    bool CollisionResponse( bool test = false ) {
        GameObject go = null;
        // Push direction for a middle hit: the middle switch's local −Z expressed in world space.
        Vector3 dir = this.bx_mid.transform.TransformDirection(new Vector3(0,0,-1)).normalized;
        Vector3 dif = new Vector3(0,0,0);
        float distance = 0;

        if (this.bx_after.m_Collided) {
            Vector3 aof = this.bx_after.transform.position - m_after.position;
            distance = aof.magnitude;
            aof = aof.normalized;
            // cr is the normal of the plane holding the edge and dir, flipped to point upward.
            // Crossing the edge with it gives a push perpendicular to that edge. The before branch
            // swaps the cross order so its push mirrors the after side.
            Vector3 cr = Vector3.Cross(aof,dir).normalized;
            if( Mathf.Acos(Vector3.Dot(cr,new Vector3(0,1,0))) > Mathf.PI / 2 )
                cr = -cr;
            dif = Vector3.Cross(aof,cr).normalized;
            go = bx_after.m_Collided;
        } else if (this.bx_before.m_Collided) {
            Vector3 bof = this.bx_before.transform.position - m_before.position;
            distance = bof.magnitude;
            bof = bof.normalized;
            Vector3 cr = Vector3.Cross(bof,dir).normalized;
            if( Mathf.Acos(Vector3.Dot(cr,new Vector3(0,1,0))) > Mathf.PI / 2 )
                cr = -cr;
            dif = Vector3.Cross(cr,bof).normalized;
            go = bx_before.m_Collided;
        } else if (this.bx_mid.m_Collided) {
            dif = dir;
            go = bx_mid.m_Collided;
        }

        if( go != null) {
            float f = m_strength * Global.Physics.g_SlingshotForceMultiplier * Global.Physics.g_GeneralForceMultiplier;

           
            // Hack: scale apply force depending on distance from slingshot switch, close distance shall apply max force, far distance a little less
           
            float distance2 = (go.transform.position - this.bx_mid.transform.position).magnitude;

            float force = Mathf.Abs( Vector3.Dot(go.rigidbody.velocity * go.rigidbody.mass, dif));
            // Force falls off with the ball's distance from the middle switch relative to the edge
            // length, floored at 70%. With edge 2 and the ball 0.5 away, the factor is 1 − 0.25 =
            // 0.75; with the ball 1.5 away, 0.25 is raised to 0.7.
            float coef = distance2 / distance;
            coef = coef > 1 ? 1 : coef;
            coef = 1 - coef;
            f *= coef < 0.7f ? 0.7f : coef;

            if( test) {
                Utils.U3DP_Debug(Utils.DebugType.Log, "Slingshot collision force approx: " + force, 10);
			}

            // Only a test call can veto the kick. Once the threshold is met, the push is applied
            // during the test call itself.
            if (test && force < Global.Physics.g_SlingshotThresholdForce ) {
                return false;
            }

            // Only x and z are scaled by f; y keeps the unit direction's y.
            go.rigidbody.AddForce(new Vector3(dif.x*f,dif.y,dif.z*f));
        }
        // Also reached when no switch reported contact, so SetState still fires.
        return true;
    }

    public override void SetState(bool b) {

        // A rejected kick skips base.SetState entirely, so no state change, sound or animation
        // happens.
        if (b && !CollisionResponse(true)) {
            return;
        }
        base.SetState(b);

        if (b) {

            // Set animation parameters
            m_animForwardDuration = 0.1f;	
            m_animBackwardDuration = m_animForwardDuration * 3;	
            m_animPlaying = true;

		}
    }
}
