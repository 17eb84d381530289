/*
 * Equality comparer for GamepadInputType that compares values directly and hashes by the
 * underlying integer.
 */
using System.Collections.Generic;

public class GamepadInputTypeComparer : IEqualityComparer<GamepadInputType> {
    public bool Equals(GamepadInputType x, GamepadInputType y) {
        return x == y;
    }

    public int GetHashCode(GamepadInputType x)
    {
        return (int)x;
    }
}
