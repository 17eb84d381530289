using System;
using UnityEngine;

/// <summary>
/// Binds one game input to up to four controls: a horizontal and vertical mapping plus optional
/// negative-side mappings that are subtracted when reading values.
/// </summary>
[Serializable]
public class InputBinding
{
	[Serializable]
	public struct InputControlMapping
	{
		public enum ControlType
		{
			Analog,
			Button
		}

		public ControlType Type;
		public int ControlNumber;

		public bool Invert;
		public bool ZeroValueIsNegative;
		public bool StartingZeroIsFake;       //Ignores the initial zero (ie negative D pad), so that input tracker doesn't fire off under zero events because of this

		/// <summary>
		/// The returned string is the key used for both AInput tracking and
		/// UnityEngine.Input.GetAxis, so Tracking, Get and Unsetup must all build it from the same
		/// joystick number.
		/// </summary>
		public string ToString (int joystickNumber)
		{
			if (Type == ControlType.Analog)
				return "joystick " + joystickNumber + " analog " + ControlNumber;
			else
				return "joystick " + joystickNumber + " button " + ControlNumber;
		}
	}

	/* This defines the type of input 
	* to associate with this control. something
	* like forward, back, punch forward, crouch, etc
	*/
	public GamepadInputType Type;

	/* This defines the horizontal axis 
	*/
	public InputControlMapping HorizontalDefinition;

	/* This defines the vertical axis 
	*/
	public InputControlMapping VerticalDefinition;

	// Some conttroler input axes aren't completely linear (ie D-Pad left == -1, right == 0)
	//	We need to capture input from other axes when reading these unlinear axes
	//	ie. An XInput controller's D-Pad left/right covers both D-Pad left/right axes
	public bool UseNegativeDefinitions;
	public InputControlMapping NegativeHorizontalDefinition;
	public InputControlMapping NegativeVerticalDefinition;

	/* Tell the InputManager to use the AInput system to track these axese
		* to enable taps and flicks */
	public void SetupAInputTracking (int joystickNumber)
	{
		// Setup the VerticalDefinition and HorizontalDefinition
		if (HorizontalDefinition.Type == InputControlMapping.ControlType.Analog) {
			// The negative horizontal axis is only tracked when the main horizontal one is analog,
			// so a button main mapping leaves its negative side untracked.
			AInput.TrackAxis(this.HorizontalDefinition.ToString (joystickNumber),
				this.HorizontalDefinition.ZeroValueIsNegative,
				this.HorizontalDefinition.StartingZeroIsFake);

			if (UseNegativeDefinitions && this.NegativeHorizontalDefinition.Type == InputControlMapping.ControlType.Analog) {
				AInput.TrackAxis(this.NegativeHorizontalDefinition.ToString (joystickNumber),
					this.NegativeHorizontalDefinition.ZeroValueIsNegative,
					this.NegativeHorizontalDefinition.StartingZeroIsFake);
			}
		}

		// Vertical axes are tracked only for directional input types; non-directional inputs read
		// the horizontal mapping alone.
		if (VerticalDefinition.Type == InputControlMapping.ControlType.Analog && GamepadInputTypeHelper.InputTypeIsDirectional[(int)Type]) {
			AInput.TrackAxis(this.VerticalDefinition.ToString (joystickNumber),
				this.VerticalDefinition.ZeroValueIsNegative,
				this.VerticalDefinition.StartingZeroIsFake);

			if (UseNegativeDefinitions && this.NegativeVerticalDefinition.Type == InputControlMapping.ControlType.Analog) {
				AInput.TrackAxis(this.NegativeVerticalDefinition.ToString (joystickNumber),
					this.NegativeVerticalDefinition.ZeroValueIsNegative,
					this.NegativeVerticalDefinition.StartingZeroIsFake);
			}
		}
	}

	/// <summary>
	/// Must mirror SetupAInputTracking condition for condition, or axes tracked there would be left
	/// tracked or untracked ones stopped.
	/// </summary>
	public void UnsetupAInputTracking (int joystickNumber)
	{
		if (HorizontalDefinition.Type == InputControlMapping.ControlType.Analog) {
			AInput.StopTrackingAxis (this.HorizontalDefinition.ToString (joystickNumber));

			if (UseNegativeDefinitions && this.NegativeHorizontalDefinition.Type == InputControlMapping.ControlType.Analog) {
				AInput.StopTrackingAxis (this.NegativeHorizontalDefinition.ToString (joystickNumber));
			}
		}

		if (VerticalDefinition.Type == InputControlMapping.ControlType.Analog && GamepadInputTypeHelper.InputTypeIsDirectional[(int)Type]) {
			AInput.StopTrackingAxis (this.VerticalDefinition.ToString (joystickNumber));

			if (UseNegativeDefinitions && this.NegativeVerticalDefinition.Type == InputControlMapping.ControlType.Analog) {
				AInput.StopTrackingAxis (this.NegativeVerticalDefinition.ToString (joystickNumber));
			}
		}
	}

	/* These Uses the AInput system to check if the buttons are pressed
	* which allows tap and flicking */

	bool IsPressedHorizontal (int joystickNumber)
	{
		return AInput.Get (this.HorizontalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.Get (this.NegativeHorizontalDefinition.ToString (joystickNumber)));
	}

	bool IsPressedVertical (int joystickNumber)
	{
		return AInput.Get (this.VerticalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.Get (this.NegativeVerticalDefinition.ToString (joystickNumber)));
	}

	bool DownHorizontal (int joystickNumber)
	{
		return AInput.GetDown (this.HorizontalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.GetDown (this.NegativeHorizontalDefinition.ToString (joystickNumber)));
	}

	bool DownVertical (int joystickNumber)
	{
		return AInput.GetDown (this.VerticalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.GetDown (this.NegativeVerticalDefinition.ToString (joystickNumber)));
	}

	bool UpHorizontal (int joystickNumber)
	{
		return AInput.GetUp (this.HorizontalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.GetUp (this.NegativeHorizontalDefinition.ToString (joystickNumber)));
	}

	bool UpVertical (int joystickNumber)
	{
		return AInput.GetUp (this.VerticalDefinition.ToString (joystickNumber)) ||
			(this.UseNegativeDefinitions && AInput.GetUp (this.NegativeVerticalDefinition.ToString (joystickNumber)));
	}

	// Writing great input specific code is hard enough
	//	take this mess as a representation of the hell I had to endure to achieve this with the bullshit controllers PC has
	//	directional inputs:	use AND logic -> marked as down when there is input, but not for other orthogonal axis
	//	digital/analog:		use OR logic -> marked as down when there is input

	public bool IsPressed (int joystickNumber)
	{
		if (GamepadInputTypeHelper.InputTypeIsDirectional [(int)Type])
			return IsPressedHorizontal (joystickNumber) || IsPressedVertical (joystickNumber);
		else
			return IsPressedHorizontal (joystickNumber);
	}

	public bool Down (int joystickNumber)
	{
		// For directional inputs a down edge counts only when the orthogonal axis is not held, so
		// a diagonal press does not fire two downs.
		if (GamepadInputTypeHelper.InputTypeIsDirectional [(int)Type])
			return (DownHorizontal (joystickNumber) && !IsPressedVertical (joystickNumber)) || (DownVertical (joystickNumber) && !IsPressedHorizontal (joystickNumber));
		else
			return DownHorizontal (joystickNumber);
	}

	public bool Up (int joystickNumber)
	{
		if (GamepadInputTypeHelper.InputTypeIsDirectional [(int)Type])
			return (UpHorizontal (joystickNumber) && !IsPressedVertical (joystickNumber)) || (UpVertical (joystickNumber) && !IsPressedHorizontal (joystickNumber));
		else
			return UpHorizontal (joystickNumber);
	}

	/// <summary>
	/// Analog mappings read the raw axis; button mappings yield exactly plus or minus one or zero,
	/// e.g. a pressed inverted button gives -1.
	/// </summary>
	float GetValue (InputControlMapping mapping, int joystickNumber)
	{
		float invert = mapping.Invert ? -1f : 1f;
		if (mapping.Type == InputControlMapping.ControlType.Analog)
			return invert * UnityEngine.Input.GetAxis (mapping.ToString (joystickNumber));

		return AInput.Get (mapping.ToString (joystickNumber)) ? invert : 0f;
	}

	/// <summary>
	/// The negative mapping is subtracted, so with a D-pad split across two axes, negative reading
	/// 1 and positive 0 gives -1.
	/// </summary>
	float GetVertical (int joystickNumber)
	{
		float val = 0.0f;
		if (UseNegativeDefinitions)
			val -= GetValue (this.NegativeVerticalDefinition, joystickNumber);
		val += GetValue (this.VerticalDefinition, joystickNumber);

		return val;
	}

	float GetHorizontal (int joystickNumber)
	{
		float val = 0.0f;
		if (UseNegativeDefinitions)
			val -= GetValue (this.NegativeHorizontalDefinition, joystickNumber);
		val += GetValue (this.HorizontalDefinition, joystickNumber);

		return val;
	}

	public float Value (int joystickNumber)
	{
		// Takes the larger signed component, so Direction (-1, 0.5) gives 0.5 and a pure negative
		// push can yield a negative value.
		if (GamepadInputTypeHelper.InputTypeIsDirectional [(int)Type])
			return Mathf.Max (GetHorizontal (joystickNumber), GetVertical (joystickNumber));
		else
			return GetHorizontal (joystickNumber);
	}

	public Vector2 Direction (int joystickNumber)
	{
		if (GamepadInputTypeHelper.InputTypeIsDirectional [(int)Type])
			return new Vector2 (GetHorizontal (joystickNumber), GetVertical (joystickNumber));
		else
			return new Vector2 (GetHorizontal (joystickNumber), 0f);
	}
}
