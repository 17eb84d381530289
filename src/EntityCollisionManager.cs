using UnityEngine;

/// <summary>
/// Passes the collisions of the entity's body on as events, so parts elsewhere on the entity can
/// listen to them. It must sit on the object whose colliders collide.
/// </summary>
public class EntityCollisionManager : MonoBehaviour
{
	public SafeEvent<Collision2D> OnCollisionEnterEvent = new SafeEvent<Collision2D>();
	public SafeEvent<Collision2D> OnCollisionStayEvent = new SafeEvent<Collision2D>();
	public SafeEvent<Collision2D> OnCollisionExitEvent = new SafeEvent<Collision2D>();

	private void OnCollisionEnter2D(Collision2D collision)
	{
		OnCollisionEnterEvent.Invoke(collision);
	}

	private void OnCollisionStay2D(Collision2D collision)
	{
		OnCollisionStayEvent.Invoke(collision);
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		OnCollisionExitEvent.Invoke(collision);
	}
}
