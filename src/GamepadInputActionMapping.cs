using System;
using System.Collections.Generic;

/// <summary>
/// Gamepad bindings of one player: each action lists the pad inputs that trigger it, any one of
/// them being enough. Serialized as an asset field and to XML, so it keeps its data in public
/// fields.
/// </summary>
[Serializable]
public class GamepadInputActionMapping
{
    [Serializable]
    public class GamepadInputActionBinding
    {
        public ContextAction Type;
        public GamepadInputType[] InputTypes = new GamepadInputType[0];
    }

    public List<GamepadInputActionBinding> Bindings = new List<GamepadInputActionBinding>();

    /// <summary>
    /// The inputs bound to the action; empty when it has none. The array is the mapping's own.
    /// </summary>
    public GamepadInputType[] Get(ContextAction action)
    {
        for (int i = 0; i < Bindings.Count; i++)
        {
            if (Bindings[i].Type == action)
            {
                if (Bindings[i].InputTypes == null) Bindings[i].InputTypes = new GamepadInputType[0];
                return Bindings[i].InputTypes;
            }
        }
        return new GamepadInputType[0];
    }

    /// <summary>
    /// Replaces the action's inputs with a copy of types, adding the action when missing.
    /// </summary>
    public void Set(ContextAction action, GamepadInputType[] types)
    {
        for (int i = 0; i < Bindings.Count; i++)
        {
            if (Bindings[i].Type == action)
            {
                Bindings[i].InputTypes = (GamepadInputType[])types.Clone();
                return;
            }
        }
        Bindings.Add(new GamepadInputActionBinding { Type = action, InputTypes = (GamepadInputType[])types.Clone() });
    }

    public GamepadInputActionMapping DeepCopy()
    {
        GamepadInputActionMapping copy = new GamepadInputActionMapping();
        for (int i = 0; i < Bindings.Count; i++)
        {
            copy.Bindings.Add(new GamepadInputActionBinding
            {
                Type = Bindings[i].Type,
                InputTypes = Bindings[i].InputTypes == null ? new GamepadInputType[0] : (GamepadInputType[])Bindings[i].InputTypes.Clone()
            });
        }
        return copy;
    }
}
