// Stand-in for Steamworks.NET's Callback<T>: a handler registered for one callback struct type, called from SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T> : IDisposable where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private event DispatchDelegate m_Func;
		private bool m_bRegistered;

		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

		public Callback(DispatchDelegate func)
		{
			Register(func);
		}

		/// <summary>Replaces the handler and (re)registers this callback.</summary>
		public void Register(DispatchDelegate func)
		{
			if (func == null) throw new ArgumentNullException("func");
			if (m_bRegistered) Unregister();
			m_Func = func;
			SteamStandIn.Register(typeof(T), this, Dispatch);
			m_bRegistered = true;
		}

		public void Unregister()
		{
			SteamStandIn.Unregister(typeof(T), this);
			m_bRegistered = false;
		}

		public void Dispose()
		{
			if (m_bRegistered) Unregister();
			m_Func = null;
		}

		private void Dispatch(object param)
		{
			DispatchDelegate f = m_Func;
			if (f != null) f((T)param);
		}
	}
}
