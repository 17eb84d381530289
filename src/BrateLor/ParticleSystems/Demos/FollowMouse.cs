/*
 * Moves the object smoothly toward the mouse cursor, projected into the world at a fixed distance
 * in front of the main camera.
 */
namespace BrateLor.ParticleSystems.Demos
{
	using UnityEngine;

	[System.Serializable]
	public class FollowMouse : MonoBehaviour
	{
		public float speed = 8.0f;
		public float distanceFromCamera = 5.0f;

		void Awake()
		{

		}

		// Use this for initialization
		void Start()
		{
		
		}
	
		// Update is called once per frame
		void Update()
		{
			Vector3 screenPos = Input.mousePosition;
			screenPos.z = distanceFromCamera;

			Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);

			// The lerp factor is 1 - e^(-speed*dt); with speed 8 and dt 1/60 it is about 0.125 per
			// frame.
			Vector3 positionSmoothed = Vector3.Lerp(transform.position, worldPos, 1.0f - Mathf.Exp(-speed * Time.deltaTime));                               // Framerate-independent exponential smooth.
			transform.position = positionSmoothed;
		}

		void LateUpdate()
		{

		}
	}
}
