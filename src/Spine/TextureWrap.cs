/*
 * Spine atlas texture wrap modes: mirrored repeat, clamp to edge, repeat.
 */
namespace Spine {
public enum TextureWrap {
	MirroredRepeat, ClampToEdge, Repeat
}
}
