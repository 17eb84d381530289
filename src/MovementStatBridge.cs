using UnityEngine;

/// <summary>
/// Marks the part of an entity where its movement meets its stats; the entity interfaces keep a
/// reference to it.
/// </summary>
public class MovementStatBridge : MonoBehaviour
{
}
