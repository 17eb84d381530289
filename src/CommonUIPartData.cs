/*
 * Scene component pairing a shared UI element id with its setup data.
 */
using UnityEngine;

public class CommonUIPartData : MonoBehaviour
{
    public string Id;
    public AbstractData AbstractDataToSetup; 
}
