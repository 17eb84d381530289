/// <summary>
/// Three ways to generate angles on a circle: random, random with range offset, or uniform
/// sampling.
/// </summary>
public enum CircleSpaceGenerationType
{
    AngleRandom,
    AngleRandomRangeOffset,
    AngleUniformSampling
}
