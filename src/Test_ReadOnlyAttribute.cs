/*
 * Inspector test component exposing fields with and without ReadOnly and ReadOnlyWhilePlaying; its
 * Start and Update bodies are empty.
 */
using System.Collections.Generic;

using Belvaren.Data.GameObjectTheme;

using UnityEngine;

public class Test_ReadOnlyAttribute : MonoBehaviour
{
    [ReadOnly]
    public int TestInt;
    public int TestInt2;
    [ReadOnly]
    public GameObject Go;

    [ReadOnlyWhilePlaying]
    public int TestInt3 = 3;

    [ReadOnlyWhilePlaying]
    public List<GameObjectThemeData> List = new List<GameObjectThemeData>();

    void Start ()
    {
        
    }
	
	void Update ()
    {
		
	}
}
