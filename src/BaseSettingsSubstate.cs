/*
 * Base for settings pages, with two overridable hooks that do nothing by default.
 */
using UnityEngine;

public abstract class BaseSettingsSubstate : BaseGameSubstate
{
	public virtual void AcceptAppliedSettings()
	{

	}

	public virtual void DiscardAppliedSettings()
	{

	}
}
