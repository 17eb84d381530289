/*
 * Empty component: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class TestArtDimensions : MonoBehaviour
{
    public TestArtDimensions()
    {
            
    }

    void Start ()
    {
    }
	
	void Update ()
    {
    }
}
