/*
 * Fires the trigger effect on its own object when the IInterfaceInitializable callback matching
 * Type is called. The other callbacks do nothing, and Cache ignores its TargetInterface argument.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
	public class InterfaceInitializableTrigger: AbstractTrigger, IInterfaceInitializable
	{
		public enum Initializer
		{
			Start,
			Stop,
			Setup,
			Cache,
			Reset,
		}

		public Initializer Type;

		public void Cache(TargetInterface ti)
		{
			if(Type == Initializer.Cache)
			{
				Trigger(gameObject);
			}
		}

		public void OnSetup()
		{
			if (Type == Initializer.Setup)
			{
				Trigger(gameObject);
			}
		}

		public void OnReset()
		{
			if(Type == Initializer.Reset)
			{
				Trigger(gameObject);
			}
		}

		public void OnStart()
		{
			if(Type == Initializer.Start)
			{
				Trigger(gameObject);
			}
		}

		public void OnStop()
		{
			if(Type == Initializer.Stop)
			{
				Trigger(gameObject);
			}
		}
	}
}
