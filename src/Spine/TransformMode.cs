/*
 * Spine bone transform inheritance modes, declared as a Flags enum.
 */
using System;

namespace Spine {
[Flags]
public enum TransformMode {
	/// <summary>
	/// OnlyTranslation 7 equals bits 1, 2 and 4; NoScaleOrReflection 6 is NoScale 2 plus 4.
	/// </summary>
	Normal = 0, OnlyTranslation = 7, NoRotationOrReflection = 1, NoScale = 2, NoScaleOrReflection = 6
}
}
