/*
 * Empty component with no data or behaviour.
 */
using UnityEngine;

public class SpriteColorSamplerGenerationData : MonoBehaviour
{

	void Start () {
		
	}
	
	void Update () {
		
	}
}
