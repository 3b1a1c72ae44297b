using UnityEngine;

/// <summary>
/// Sits on a collision shape made as a child object and passes the contact messages it receives
/// on to its parent, so the element's own scripts hear about hits on any of its shapes.
/// </summary>
public class ChildCollider : MonoBehaviour
{
	void OnCollisionEnter(Collision collision)
	{
		Forward("OnCollisionEnter", collision);
	}

	void OnCollisionExit(Collision collision)
	{
		Forward("OnCollisionExit", collision);
	}

	void OnTriggerEnter(Collider other)
	{
		Forward("OnTriggerEnter", other);
	}

	void OnTriggerExit(Collider other)
	{
		Forward("OnTriggerExit", other);
	}

	private void Forward(string message, object value)
	{
		if (transform.parent != null)
		{
			transform.parent.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
