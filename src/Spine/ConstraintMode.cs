/*
 * Spine path constraint settings: spacing, rotation and position modes.
 */
namespace Spine {
public enum SpacingMode {
	Length, Fixed, Percent
}

public enum RotateMode {
	Tangent, Chain, ChainScale
}

public enum PositionMode {
	Fixed, Percent
}
}
