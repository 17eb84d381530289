using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Belvaren.Data.GameplaySettings;
using UnityEngine;

/// <summary>
/// Keyboard and mouse bindings of one player: a button definition for every plain action and a
/// direction definition, built from two key axes, for every directional one (see
/// ContextActionHelper.IsDirectional). Serialized as an asset field and to XML, so it keeps its
/// data in public fields.
/// </summary>
[Serializable]
public class KeyboardInputActionMapping
{
    /// <summary>
    /// One action's keys, read as a button, an axis value or a direction.
    /// </summary>
    public interface IInputDefinition
    {
        bool Down();
        bool Up();
        bool Pressed();
        float Value();
        Vector2 Direction();
        string ToString();
    }

    /// <summary>
    /// Any of Keys triggers it; KeyCode.None entries are unbound slots.
    /// </summary>
    [Serializable]
    public class ButtonDefinition : IInputDefinition
    {
        public KeyCode[] Keys = new KeyCode[0];

        public bool Down()
        {
            for (int i = 0; i < Keys.Length; i++)
                if (Keys[i] != KeyCode.None && Input.GetKeyDown(Keys[i])) return true;
            return false;
        }

        public bool Up()
        {
            for (int i = 0; i < Keys.Length; i++)
                if (Keys[i] != KeyCode.None && Input.GetKeyUp(Keys[i])) return true;
            return false;
        }

        public bool Pressed()
        {
            for (int i = 0; i < Keys.Length; i++)
                if (Keys[i] != KeyCode.None && Input.GetKey(Keys[i])) return true;
            return false;
        }

        public float Value()
        {
            return Pressed() ? 1f : 0f;
        }

        /// <summary>
        /// A button reads as (value, 0), as a gamepad button does.
        /// </summary>
        public Vector2 Direction()
        {
            return Vector2.right * Value();
        }

        /// <summary>
        /// Readable key names joined by "/", e.g. "Return/Enter"; empty when unbound.
        /// </summary>
        public override string ToString()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < Keys.Length; i++)
                if (Keys[i] != KeyCode.None) names.Add(Keys[i].Readable());
            return string.Join("/", names.ToArray());
        }

        public ButtonDefinition DeepCopy()
        {
            return new ButtonDefinition { Keys = (KeyCode[])Keys.Clone() };
        }
    }

    /// <summary>
    /// Positive minus negative, so holding both reads 0.
    /// </summary>
    [Serializable]
    public class AxisDefinition
    {
        public ButtonDefinition PositiveButton = new ButtonDefinition();
        public ButtonDefinition NegativeButton = new ButtonDefinition();

        public float Value()
        {
            return PositiveButton.Value() - NegativeButton.Value();
        }

        /// <summary>
        /// Negative keys first, e.g. "A/D" or "S/W".
        /// </summary>
        public string ToString(string separator)
        {
            return string.Join(separator, new string[] { NegativeButton.ToString(), PositiveButton.ToString() });
        }

        public override string ToString()
        {
            return ToString("/");
        }

        public AxisDefinition DeepCopy()
        {
            return new AxisDefinition { PositiveButton = PositiveButton.DeepCopy(), NegativeButton = NegativeButton.DeepCopy() };
        }
    }

    /// <summary>
    /// Two key axes; with UseMouse the direction falls back to the vector from the mapping's player
    /// to the mouse cursor while no key is held.
    /// </summary>
    [Serializable]
    public class DirectionDefinition : IInputDefinition
    {
        public AxisDefinition HorizontalAxis = new AxisDefinition();
        public AxisDefinition VerticalAxis = new AxisDefinition();
        public bool UseMouse;

        /// <summary>
        /// Set by RegisterAllAxis; gives the mouse direction its player.
        /// </summary>
        private KeyboardInputActionMapping _owner;

        public void Register(KeyboardInputActionMapping owner)
        {
            _owner = owner;
        }

        IEnumerable<ButtonDefinition> Buttons()
        {
            yield return HorizontalAxis.PositiveButton;
            yield return HorizontalAxis.NegativeButton;
            yield return VerticalAxis.PositiveButton;
            yield return VerticalAxis.NegativeButton;
        }

        public bool Down()
        {
            foreach (ButtonDefinition b in Buttons())
                if (b.Down()) return true;
            return false;
        }

        public bool Up()
        {
            foreach (ButtonDefinition b in Buttons())
                if (b.Up()) return true;
            return false;
        }

        public bool Pressed()
        {
            foreach (ButtonDefinition b in Buttons())
                if (b.Pressed()) return true;
            return false;
        }

        /// <summary>
        /// The larger component, as for a gamepad stick.
        /// </summary>
        public float Value()
        {
            Vector2 d = Direction();
            return Mathf.Max(d.x, d.y);
        }

        public Vector2 Direction()
        {
            Vector2 keys = new Vector2(HorizontalAxis.Value(), VerticalAxis.Value());
            if (keys != Vector2.zero || !UseMouse) return keys;
            return MouseDirection();
        }

        /// <summary>
        /// Measured from the mapping's player, or from the keyboard player when the mapping has none;
        /// zero without a player, a spawned ship or the keyboard and mouse settings.
        /// </summary>
        Vector2 MouseDirection()
        {
            int player = _owner != null && _owner.PlayerNumber >= 0 ? _owner.PlayerNumber : InputManager.KeyboardPlayerNumber;
            if (player < 0 || PlayerReferenceManager.RawInstance == null) return Vector2.zero;
            PlayerData data = PlayerReferenceManager.Instance.GetPlayer(player);
            if (data == null || data.SessionData.Interface == null) return Vector2.zero;
            GameplaySettings settings = GameplaySettings.Instance;
            if (settings == null || settings.KeyboardAndMouse == null) return Vector2.zero;
            return settings.KeyboardAndMouse.GetRelativeMouseVector(player);
        }

        /// <summary>
        /// "Mouse" for a mouse direction, then the up, left, down and right keys, joined by "/".
        /// </summary>
        public override string ToString()
        {
            List<string> parts = new List<string>();
            if (UseMouse) parts.Add("Mouse");
            foreach (ButtonDefinition b in new ButtonDefinition[] { VerticalAxis.PositiveButton, HorizontalAxis.NegativeButton, VerticalAxis.NegativeButton, HorizontalAxis.PositiveButton })
            {
                string keys = b.ToString();
                if (keys.Length > 0) parts.Add(keys);
            }
            return string.Join("/", parts.ToArray());
        }

        public DirectionDefinition DeepCopy()
        {
            return new DirectionDefinition { HorizontalAxis = HorizontalAxis.DeepCopy(), VerticalAxis = VerticalAxis.DeepCopy(), UseMouse = UseMouse };
        }
    }

    /// <summary>
    /// One action's definitions; Get reads Button or Direction as the action is directional or not.
    /// </summary>
    [Serializable]
    public class KeyboardInputActionBinding
    {
        public ContextAction Type;
        public ButtonDefinition Button = new ButtonDefinition();
        public DirectionDefinition Direction = new DirectionDefinition();
    }

    public List<KeyboardInputActionBinding> Bindings = new List<KeyboardInputActionBinding>();

    /// <summary>
    /// The player whose ship the mouse direction is measured from; -1 for none. Not saved.
    /// </summary>
    [XmlIgnore]
    public int PlayerNumber { get; set; } = -1;

    /// <summary>
    /// Never null: an action missing from Bindings gets an unbound entry.
    /// </summary>
    public IInputDefinition Get(ContextAction action)
    {
        KeyboardInputActionBinding binding = GetBinding(action);
        if (ContextActionHelper.IsDirectional[(int)action])
            return binding.Direction;
        return binding.Button;
    }

    /// <summary>
    /// Button sets a plain action's keys; Left, Right, Up and Down set one side of a directional
    /// action; other pairings and Joystick change nothing.
    /// </summary>
    public void Set(ContextAction action, SubcontextAction subcontext, KeyCode[] keys)
    {
        KeyboardInputActionBinding binding = GetBinding(action);
        bool directional = ContextActionHelper.IsDirectional[(int)action];
        keys = (KeyCode[])keys.Clone();
        switch (subcontext)
        {
            case SubcontextAction.Button:
                if (!directional) binding.Button.Keys = keys;
                break;
            case SubcontextAction.Right:
                if (directional) binding.Direction.HorizontalAxis.PositiveButton.Keys = keys;
                break;
            case SubcontextAction.Left:
                if (directional) binding.Direction.HorizontalAxis.NegativeButton.Keys = keys;
                break;
            case SubcontextAction.Up:
                if (directional) binding.Direction.VerticalAxis.PositiveButton.Keys = keys;
                break;
            case SubcontextAction.Down:
                if (directional) binding.Direction.VerticalAxis.NegativeButton.Keys = keys;
                break;
        }
    }

    public KeyboardInputActionMapping DeepCopy()
    {
        KeyboardInputActionMapping copy = new KeyboardInputActionMapping();
        copy.PlayerNumber = PlayerNumber;
        for (int i = 0; i < Bindings.Count; i++)
        {
            copy.Bindings.Add(new KeyboardInputActionBinding
            {
                Type = Bindings[i].Type,
                Button = Bindings[i].Button.DeepCopy(),
                Direction = Bindings[i].Direction.DeepCopy()
            });
        }
        copy.RegisterAllAxis();
        return copy;
    }

    /// <summary>
    /// Hands every direction definition this mapping, so mouse directions follow PlayerNumber;
    /// needed after loading from an asset or XML.
    /// </summary>
    public void RegisterAllAxis()
    {
        for (int i = 0; i < Bindings.Count; i++)
        {
            Bindings[i].Direction.Register(this);
        }
    }

    KeyboardInputActionBinding GetBinding(ContextAction action)
    {
        for (int i = 0; i < Bindings.Count; i++)
        {
            if (Bindings[i].Type == action)
            {
                if (Bindings[i].Button == null) Bindings[i].Button = new ButtonDefinition();
                if (Bindings[i].Direction == null) Bindings[i].Direction = new DirectionDefinition();
                return Bindings[i];
            }
        }
        KeyboardInputActionBinding binding = new KeyboardInputActionBinding { Type = action };
        binding.Direction.Register(this);
        Bindings.Add(binding);
        return binding;
    }
}
