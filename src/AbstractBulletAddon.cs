/*
 * Base component for bullet add-ons: Setup stores the owner and parent carrier, and Position reads
 * the parent's position. The damage modifier and Unsetup hooks do nothing here, so subclasses
 * override them.
 */
using UnityEngine;

public abstract class AbstractBulletAddon : MonoBehaviour, IDamageCarrier
{
	protected TargetInterface _owner;
	protected IDamageCarrier _parent;

	public virtual void SetDamageModifier(float damageModifier)
	{
		
	}

	public virtual void Setup(TargetInterface owner, IDamageCarrier parent)
	{
		_owner = owner;
		_parent = parent;
	}

	public virtual void Unsetup()
	{

	}

	public TargetInterface Owner
	{
		get
		{
			return _owner;
		}
	}

	public Vector2 Position
	{
		get
		{
			return _parent.Position;
		}
	}
}
