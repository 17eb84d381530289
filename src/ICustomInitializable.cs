/// <summary>
/// Contract for objects offering a single parameterless Initialize call.
/// </summary>
public interface ICustomInitializable {
	void Initialize();
}
