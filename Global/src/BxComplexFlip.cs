/*
 * BxBasicFlip adds this to each flipper blade. On collision, it pushes the hitting body along the
 * averaged contact normal at the averaged contact point, with a size set by the closing speed and
 * two global multipliers. Setting the static m_activated to false turns this off for every blade
 * at once.
 */
using UnityEngine;

public class BxComplexFlip : MonoBehaviour
{
    public GameObject m_Collided;

    public static bool m_activated = true;

    public Function m_fcd_func;

    void Start () {
        m_fcd_func = FunctionManager.GetFunction("Flipper Force/Contact Distance");

        if (m_fcd_func == null)
        {
            Utils.U3DP_Debug(Utils.DebugType.Error, "Unable to load curve \"Flipper Force/Contact Distance\".", 1);
        }
    }

    void LateUpdate () {
    }

    public virtual void OnCollisionEnter(Collision other)
    {
        if (!m_activated)
        {
            return;
        }

        m_Collided = other.gameObject;

        Vector3 computedContact = Vector3.zero;
		Vector3 computedNormal = Vector3.zero;

		ContactPoint[] contacts = other.contacts;

		foreach (ContactPoint oneContactPoint in contacts)
		{
			computedContact += oneContactPoint.point;
			// Normals are subtracted, so their sum points opposite to the reported contact
			// normals.
			computedNormal -= oneContactPoint.normal;
		}

		computedContact /= (float)other.contacts.Length;
		computedNormal.Normalize();

        float closingSpeed = Vector3.Dot(other.relativeVelocity, computedNormal);

        // Both branches push along computedNormal with magnitude |closingSpeed|; e.g. relative
        // velocity (0,0,-4) and normal (0,0,1) give closing speed -4 and a force of 4 along the
        // normal before the multipliers.
        if (closingSpeed > 0)
        {
            other.rigidbody.AddForceAtPosition(computedNormal * closingSpeed * Global.Physics.g_GeneralForceMultiplier * Global.Physics.g_AdditionalFlipperReboundMultiplier, computedContact);
        }
        else
        {
            other.rigidbody.AddForceAtPosition(-computedNormal * closingSpeed * Global.Physics.g_GeneralForceMultiplier * Global.Physics.g_AdditionalFlipperReboundMultiplier, computedContact);
        }
    }
}
