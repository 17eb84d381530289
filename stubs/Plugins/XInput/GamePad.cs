// Stand-in for XInputDotNetPure: GamePad.GetState/SetVibration and the GamePadState structs, read from the stand-in pads (StandInPads).
using System;

namespace XInputDotNetPure
{
	public enum ButtonState { Pressed, Released }

	public enum PlayerIndex { One, Two, Three, Four }

	/// <summary>
	/// XInputDotNetPure also has IndependentAxes, the mode its one-argument GetState uses; this
	/// stub has neither that value nor that overload.
	/// </summary>
	public enum GamePadDeadZone { Circular, None }

	public struct GamePadButtons
	{
		// Kept as "down" flags so that a default (never read) state reports every button Released.
		private readonly bool start, back, leftStick, rightStick, leftShoulder, rightShoulder, guide, a, b, x, y;

		internal GamePadButtons(bool start, bool back, bool leftStick, bool rightStick, bool leftShoulder, bool rightShoulder,
			bool guide, bool a, bool b, bool x, bool y)
		{
			this.start = start; this.back = back; this.leftStick = leftStick; this.rightStick = rightStick;
			this.leftShoulder = leftShoulder; this.rightShoulder = rightShoulder; this.guide = guide;
			this.a = a; this.b = b; this.x = x; this.y = y;
		}

		private static ButtonState S(bool down) { return down ? ButtonState.Pressed : ButtonState.Released; }
		public ButtonState Start { get { return S(start); } }
		public ButtonState Back { get { return S(back); } }
		public ButtonState LeftStick { get { return S(leftStick); } }
		public ButtonState RightStick { get { return S(rightStick); } }
		public ButtonState LeftShoulder { get { return S(leftShoulder); } }
		public ButtonState RightShoulder { get { return S(rightShoulder); } }
		public ButtonState Guide { get { return S(guide); } }
		public ButtonState A { get { return S(a); } }
		public ButtonState B { get { return S(b); } }
		public ButtonState X { get { return S(x); } }
		public ButtonState Y { get { return S(y); } }
	}

	public struct GamePadDPad
	{
		private readonly bool up, down, left, right;

		internal GamePadDPad(bool up, bool down, bool left, bool right) { this.up = up; this.down = down; this.left = left; this.right = right; }

		public ButtonState Up { get { return up ? ButtonState.Pressed : ButtonState.Released; } }
		public ButtonState Down { get { return down ? ButtonState.Pressed : ButtonState.Released; } }
		public ButtonState Left { get { return left ? ButtonState.Pressed : ButtonState.Released; } }
		public ButtonState Right { get { return right ? ButtonState.Pressed : ButtonState.Released; } }
	}

	public struct GamePadThumbSticks
	{
		public struct StickValue
		{
			private readonly float x, y;
			internal StickValue(float x, float y) { this.x = x; this.y = y; }
			public float X { get { return x; } }
			public float Y { get { return y; } }
		}

		private readonly StickValue left, right;

		internal GamePadThumbSticks(StickValue left, StickValue right) { this.left = left; this.right = right; }

		public StickValue Left { get { return left; } }
		public StickValue Right { get { return right; } }
	}

	public struct GamePadTriggers
	{
		private readonly float left, right;

		internal GamePadTriggers(float left, float right) { this.left = left; this.right = right; }

		public float Left { get { return left; } }
		public float Right { get { return right; } }
	}

	/// <summary>A snapshot of one pad.</summary>
	public struct GamePadState
	{
		private readonly bool isConnected;
		private readonly GamePadButtons buttons;
		private readonly GamePadDPad dPad;
		private readonly GamePadThumbSticks thumbSticks;
		private readonly GamePadTriggers triggers;

		internal GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad, GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
		{
			this.isConnected = isConnected; this.buttons = buttons;
			this.dPad = dPad; this.thumbSticks = thumbSticks; this.triggers = triggers;
		}

		public bool IsConnected { get { return isConnected; } }
		public GamePadButtons Buttons { get { return buttons; } }
		public GamePadDPad DPad { get { return dPad; } }
		public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
		public GamePadTriggers Triggers { get { return triggers; } }
	}

	public static class GamePad
	{
		// XInput's documented dead zones: 7849 and 8689 of 32767 for the left and right stick, 30 of 255 for the triggers.
		private const float LeftStickDeadZone = 7849f / 32767f;
		private const float RightStickDeadZone = 8689f / 32767f;
		private const float TriggerDeadZone = 30f / 255f;

		/// <summary>
		/// The pad's state with the dead zone applied: Circular on the stick's length, None leaves the
		/// raw values; outside the dead zone values are rescaled to run from 0 at its edge to 1 at full
		/// travel. Triggers get their dead zone unless None.
		/// </summary>
		public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
		{
			StandInPads.Pad p = StandInPads.Get((int)playerIndex);
			if (p == null || !p.Connected) return new GamePadState(false, new GamePadButtons(), new GamePadDPad(), new GamePadThumbSticks(), new GamePadTriggers());
			bool[] b = p.Buttons;
			float[] a = p.Axes;
			GamePadButtons buttons = new GamePadButtons(b[StandInPads.Start], b[StandInPads.Back], b[StandInPads.LeftStick], b[StandInPads.RightStick],
				b[StandInPads.LeftShoulder], b[StandInPads.RightShoulder], b[StandInPads.Guide], b[StandInPads.A], b[StandInPads.B], b[StandInPads.X], b[StandInPads.Y]);
			GamePadDPad dPad = new GamePadDPad(b[StandInPads.DPadUp], b[StandInPads.DPadDown], b[StandInPads.DPadLeft], b[StandInPads.DPadRight]);
			GamePadThumbSticks sticks = new GamePadThumbSticks(
				Stick(a[StandInPads.LeftStickX], a[StandInPads.LeftStickY], LeftStickDeadZone, deadZone),
				Stick(a[StandInPads.RightStickX], a[StandInPads.RightStickY], RightStickDeadZone, deadZone));
			GamePadTriggers triggers = new GamePadTriggers(Trigger(a[StandInPads.LeftTrigger], deadZone), Trigger(a[StandInPads.RightTrigger], deadZone));
			return new GamePadState(true, buttons, dPad, sticks, triggers);
		}

		/// <summary>Sets the motor speeds (0 to 1) of a pad; the stand-in records them (StandInPads.LastVibration).</summary>
		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			StandInPads.Pad p = StandInPads.Get((int)playerIndex);
			if (p == null) return;
			p.LeftMotor = Clamp01(leftMotor);
			p.RightMotor = Clamp01(rightMotor);
		}

		private static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

		private static float Axis(float v, float dz)
		{
			float m = Math.Abs(v);
			if (m <= dz) return 0f;
			return Math.Sign(v) * Math.Min(1f, (m - dz) / (1f - dz));
		}

		private static GamePadThumbSticks.StickValue Stick(float x, float y, float dz, GamePadDeadZone mode)
		{
			if (mode == GamePadDeadZone.None) return new GamePadThumbSticks.StickValue(x, y);
			float len = (float)Math.Sqrt(x * x + y * y);
			if (len <= dz) return new GamePadThumbSticks.StickValue(0f, 0f);
			float scaled = Math.Min(1f, (len - dz) / (1f - dz)) / len;
			return new GamePadThumbSticks.StickValue(x * scaled, y * scaled);
		}

		private static float Trigger(float v, GamePadDeadZone mode)
		{
			if (mode == GamePadDeadZone.None) return v;
			return Axis(v, TriggerDeadZone);
		}
	}
}
