// Stand-in for Steamworks.NET's Callback<T>: a handler registered for one callback struct type, called from SteamAPI.RunCallbacks.
using System;

namespace Steamworks
{
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate m_Func;

		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

		/// <summary>Registers the handler until SteamStandIn.Reset.</summary>
		public Callback(DispatchDelegate func)
		{
			if (func == null) throw new ArgumentNullException("func");
			m_Func = func;
			SteamStandIn.Register(typeof(T), Dispatch);
		}

		private void Dispatch(object param) { m_Func((T)param); }
	}
}
