/*
 * ScriptableObject base type for the data assets handed to shared UI managers.
 */
using UnityEngine;

public class AbstractData : ScriptableObject
{

}
