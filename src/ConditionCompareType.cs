/// <summary>
/// Six comparison operators, from greater-or-equal through less-or-equal, used for condition
/// checks.
/// </summary>
public enum ConditionCompareType
{
    GreaterEqual,
    Greater,
    Equal,
    NotEqual,
    Less,
    LessEqual
}
