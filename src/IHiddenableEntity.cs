/// <summary>
/// An entity exposing a read-only hidden flag and a separately settable override flag.
/// </summary>
public interface IHiddenableEntity {

	bool IsHiddenOverride {get;set;}
	bool IsHidden {get;}
}
