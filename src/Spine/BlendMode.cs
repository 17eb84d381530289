/*
 * Spine blend modes, named in lower case: normal, additive, multiply, screen.
 */
namespace Spine {
public enum BlendMode {
	normal, additive, multiply, screen
}
}
