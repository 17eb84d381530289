namespace Spine {
/// <summary>
/// Adds a sort Order to IUpdatable, so every constraint also has Update.
/// </summary>
public interface IConstraint : IUpdatable {
	/** The ordinal of this constraint for sorting. */
	int Order { get; }
}
}
