/*
 * Extension helpers that evaluate a ConditionCompareType between two ints or two floats, plus a
 * parser that turns a comparison symbol into that enum. The receiver is always the left operand,
 * so 3.Compare(Less, 5) means 3 < 5 and returns true.
 */
using UnityEngine;

public static class CompareUtilities
{
    public static bool Compare(this int value, ConditionCompareType compareType, int otherValue)
    {
        switch (compareType)
        {
            case ConditionCompareType.GreaterEqual:
                return value >= otherValue;
            case ConditionCompareType.Greater:
                return value > otherValue;
            case ConditionCompareType.Equal:
                return value == otherValue;
            case ConditionCompareType.NotEqual:
                return value != otherValue;
            case ConditionCompareType.Less:
                return value < otherValue;
            case ConditionCompareType.LessEqual:
                return value <= otherValue;
            // An unrecognized enum value logs an error but returns true, so that condition passes
            // instead of blocking.
            default:
                Debug.LogError("Unknown compare type " + compareType);
                return true;
        }
    }

    public static bool Compare(this float value, ConditionCompareType compareType, float otherValue)
    {
        switch (compareType)
        {
            case ConditionCompareType.GreaterEqual:
                return value >= otherValue;
            case ConditionCompareType.Greater:
                return value > otherValue;
            // This is exact equality, so float results that differ only by rounding compare
            // unequal.
            case ConditionCompareType.Equal:
                return value == otherValue;
            case ConditionCompareType.NotEqual:
                return value != otherValue;
            case ConditionCompareType.Less:
                return value < otherValue;
            case ConditionCompareType.LessEqual:
                return value <= otherValue;
            default:
                Debug.LogError("Unknown compare type " + compareType);
                return true;
        }
    }

    /// <summary>
    /// Maps only the six symbols "&lt;", "&lt;=", "&gt;", "&gt;=", "=" and "!=". Any other text,
    /// including "==" or null, falls back to GreaterEqual without an error.
    /// </summary>
    public static ConditionCompareType FromString(string s)
    {
        switch (s)
        {
            case "<":
                return ConditionCompareType.Less;
            case "<=":
                return ConditionCompareType.LessEqual;
            case ">":
                return ConditionCompareType.Greater;
            case ">=":
                return ConditionCompareType.GreaterEqual;
            case "=":
                return ConditionCompareType.Equal;
            case "!=":
                return ConditionCompareType.NotEqual;
            default:
                return ConditionCompareType.GreaterEqual;
        }
    }
}
