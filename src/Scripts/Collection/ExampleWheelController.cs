/*
 * Spins a rigidbody wheel about its local x axis with the arrow keys and passes its scaled spin
 * speed to the material's _MotionAmount shader value.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{

    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

	void Start()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Rigidbody.maxAngularVelocity = 100.0f;
	}

	void Update()
	{
		if (Input.GetKey(KeyCode.UpArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0, 0), ForceMode.Acceleration);
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0, 0), ForceMode.Acceleration);
		}

		// we need to pass adjusted velocity to motion vectors
		var rotationSpeed = -m_Rigidbody.angularVelocity.x / 100.0f;
		if (motionVectorRenderer)
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(rotationSpeed, -0.25f, 0.25f));
	}

	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}
}
