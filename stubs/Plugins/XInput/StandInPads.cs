// Stand-in only (not part of XInputDotNetPure): the four stand-in pads behind GamePad, driven by the Host's --pads and key script, or by tests.
using System;
using System.Collections.Generic;

namespace XInputDotNetPure
{
	/// <summary>
	/// The stand-in pads. Pad indices are 0 to 3 (PlayerIndex.One to Four). None is connected until
	/// Connect is called. Button names: A, B, X, Y, Start, Back, LeftShoulder, RightShoulder,
	/// LeftStick, RightStick, Guide, DPadUp, DPadDown, DPadLeft, DPadRight. Axis names: LeftStickX,
	/// LeftStickY, RightStickX, RightStickY (raw, -1 to 1), LeftTrigger, RightTrigger (raw, 0 to 1).
	/// </summary>
	public static class StandInPads
	{
		internal const int A = 0, B = 1, X = 2, Y = 3, Start = 4, Back = 5, LeftShoulder = 6, RightShoulder = 7,
			LeftStick = 8, RightStick = 9, Guide = 10, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
		internal const int LeftStickX = 0, LeftStickY = 1, RightStickX = 2, RightStickY = 3, LeftTrigger = 4, RightTrigger = 5;

		private static readonly string[] ButtonNames = { "A", "B", "X", "Y", "Start", "Back", "LeftShoulder", "RightShoulder",
			"LeftStick", "RightStick", "Guide", "DPadUp", "DPadDown", "DPadLeft", "DPadRight" };
		private static readonly string[] AxisNames = { "LeftStickX", "LeftStickY", "RightStickX", "RightStickY", "LeftTrigger", "RightTrigger" };

		internal sealed class Pad
		{
			public bool Connected;
			public readonly bool[] Buttons = new bool[15];
			public readonly float[] Axes = new float[6];
			public float LeftMotor, RightMotor;

			public void ClearInput()
			{
				Array.Clear(Buttons, 0, Buttons.Length);
				Array.Clear(Axes, 0, Axes.Length);
			}
		}

		private static readonly Pad[] Pads = { new Pad(), new Pad(), new Pad(), new Pad() };

		internal static Pad Get(int index) { return index >= 0 && index < Pads.Length ? Pads[index] : null; }

		private static Pad Require(int pad)
		{
			Pad p = Get(pad);
			if (p == null) throw new ArgumentOutOfRangeException("pad", "pad index must be 0 to 3");
			return p;
		}

		/// <summary>Connects pads 0 to count-1 (at most 4); pads already connected keep their input.</summary>
		public static void Connect(int count)
		{
			for (int i = 0; i < Pads.Length && i < count; i++) Pads[i].Connected = true;
		}

		/// <summary>Disconnects one pad; its input is released.</summary>
		public static void Disconnect(int index)
		{
			Pad p = Require(index);
			if (!p.Connected) return;
			p.Connected = false;
			p.ClearInput();
		}

		public static bool IsConnected(int pad) { return Require(pad).Connected; }

		public static void SetButton(int pad, string button, bool down)
		{
			Pad p = Require(pad);
			p.Buttons[IndexOf(ButtonNames, button, "button")] = down;
		}

		public static void SetAxis(int pad, string axis, float value)
		{
			Pad p = Require(pad);
			int i = IndexOf(AxisNames, axis, "axis");
			float min = i >= LeftTrigger ? 0f : -1f;
			p.Axes[i] = value < min ? min : (value > 1f ? 1f : value);
		}

		/// <summary>The motor speeds last given to GamePad.SetVibration for this pad (0, 0 if never).</summary>
		public static (float Left, float Right) LastVibration(int pad)
		{
			Pad p = Require(pad);
			return (p.LeftMotor, p.RightMotor);
		}

		/// <summary>All pads disconnected, input released, vibration back to 0.</summary>
		public static void Reset()
		{
			for (int i = 0; i < Pads.Length; i++) Pads[i] = new Pad();
		}

		private static int IndexOf(string[] names, string name, string what)
		{
			for (int i = 0; i < names.Length; i++)
				if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase)) return i;
			throw new ArgumentException("unknown " + what + " '" + name + "'");
		}
	}
}
