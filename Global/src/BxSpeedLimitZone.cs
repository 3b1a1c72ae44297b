/*
 * Caps the speed of rigidbodies inside a trigger by scaling their velocity down to the limit while
 * keeping its direction; a limit of zero or less disables it.
 */
using UnityEngine;

public class BxSpeedLimitZone : MonoBehaviour {

	[SerializeField]
	protected float m_speedLimit = -1;

	public float SpeedLimit{
		get
		{
			return m_speedLimit;
		}
		set
		{
			m_speedLimit = value;
		}
	}

	void OnTriggerStay(Collider other) {
		if( m_speedLimit <= 0)
			return;
	
		if ( other.attachedRigidbody ) {
			float magnitude = other.attachedRigidbody.velocity.magnitude;
			if ( magnitude > m_speedLimit ) {
				// Example: limit 5 at speed 10 halves the velocity.
				other.attachedRigidbody.velocity = other.attachedRigidbody.velocity * m_speedLimit/magnitude; 
			}
		}
	}

}
