/*
 * Path modifiers expose an int Order plus pre-process and apply steps.
 */
namespace Pathfinding {
	public interface IPathModifier {
		int Order { get; }

		void Apply (Path p);
		void PreProcess (Path p);
	}
}
