/*
 * Copies the Target's position onto this object's transform every LateUpdate.
 */
using UnityEngine;

public class FollowTargetTransform : MonoBehaviour {

	public Transform Target;
	public Transform MyTransform;


	void Start () {
		MyTransform = transform;
	}

	void LateUpdate () {
		MyTransform.position = Target.position;
	}

}
