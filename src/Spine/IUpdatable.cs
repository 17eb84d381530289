namespace Spine {
/// <summary>
/// An object that can be updated.</summary>
public interface IUpdatable {
	/// <summary>
	/// Updates the object.</summary>
	void Update();
}
}
