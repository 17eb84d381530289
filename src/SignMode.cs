/// <summary>
/// Sign choice: force the same sign, force alternating signs, or allow random.
/// </summary>
public enum SignMode {ForceSame, ForceAlternate, AllowRandom}
