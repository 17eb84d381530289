/*
 * Each LateUpdate moves this object to a camera's x and y while keeping its own z. With no target
 * set it uses Camera.main, and it retries every frame until one exists.
 */
using UnityEngine;

public class CustomFollowCameraTransform : MonoBehaviour
{
	public Transform TargetCameraTransform;
	private Transform _myTransform;


	private void TryAssigningTransform ()
	{
		var main = Camera.main;
		if (main)
		{
			TargetCameraTransform = main.transform;
		}
	}

	// Use this for initialization
	void Start () 
	{
		_myTransform = transform;
		if (TargetCameraTransform == null)
		{
			TryAssigningTransform();
		}
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		if (TargetCameraTransform == null)
		{
			TryAssigningTransform();
		}
		if (TargetCameraTransform)
		{
			Vector3 targetPos = TargetCameraTransform.position;
			targetPos.z = _myTransform.position.z;
			_myTransform.position = targetPos;
		}
	}
}
