/*
 * Component with empty Start and Update and no fields or behavior.
 */
using UnityEngine;

public class Waypoints : MonoBehaviour
{
    private void Start ()
    {
	
	}

    private void Update ()
    {
	
	}
}
