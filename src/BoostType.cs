/// <summary>
/// Selects between two boost timings: OnBoost and WhileBoosting.
/// </summary>
public enum BoostType
{
    OnBoost,
    WhileBoosting
}
