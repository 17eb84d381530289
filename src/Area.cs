/*
 * Forwards the Unity 2D trigger enter and exit callbacks of this object's required collider to two
 * public events, each passing this area and the other collider.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class Area : MonoBehaviour
{
    public SafeEvent<Area, Collider2D> OnAreaEnter = new SafeEvent<Area, Collider2D>();
    public SafeEvent<Area, Collider2D> OnAreaLeave = new SafeEvent<Area, Collider2D>();

    private void OnTriggerEnter2D(Collider2D collision)
    {
        OnAreaEnter.Invoke(this, collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        OnAreaLeave.Invoke(this, collision);
    }
}
