using UnityEngine;

/// <summary>
/// Free-fly control of the user camera, switched on by CameraManager.SetFreeCamMode: W/S move
/// forward and back, A/D sideways, Q/E down and up, and the mouse turns the view while the right
/// button is held.
/// </summary>
public class CamMove : MonoBehaviour
{
	public float m_speed = 500f;			// units per real second
	public float m_turnSpeed = 3f;			// degrees per mouse unit

	private float m_yaw;
	private float m_pitch;

	void OnEnable()
	{
		// Turning starts from wherever the camera is looking.
		Vector3 e = transform.eulerAngles;
		m_yaw = e.y;
		m_pitch = (e.x > 180f) ? e.x - 360f : e.x;
	}

	void Update()
	{
		// Moves in real time: the game runs with a large timeScale.
		float dt = (Time.timeScale > 0f) ? Time.deltaTime / Time.timeScale : 0f;

		if (Input.GetMouseButton(1))
		{
			m_yaw += Input.GetAxis("Mouse X") * m_turnSpeed;
			m_pitch = Mathf.Clamp(m_pitch - Input.GetAxis("Mouse Y") * m_turnSpeed, -89f, 89f);
			transform.rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
		}

		Vector3 move = Vector3.zero;
		if (Input.GetKey(KeyCode.W)) move += transform.forward;
		if (Input.GetKey(KeyCode.S)) move -= transform.forward;
		if (Input.GetKey(KeyCode.D)) move += transform.right;
		if (Input.GetKey(KeyCode.A)) move -= transform.right;
		if (Input.GetKey(KeyCode.E)) move += Vector3.up;
		if (Input.GetKey(KeyCode.Q)) move -= Vector3.up;
		transform.position += move * m_speed * dt;
	}
}
