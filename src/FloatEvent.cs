/*
 * Serializable UnityEvent subclass carrying a single float argument.
 */
using UnityEngine.Events;

[System.Serializable]
public class FloatEvent : UnityEvent<float>
{
}
