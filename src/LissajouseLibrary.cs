/*
 * Static Lissajous helpers that map a time, in degrees, to a point by scaling cosine and sine
 * waves whose phase is knots times time plus offset. The 3D variants take per-axis vectors and
 * differ only in which axes use sine.
 */
using UnityEngine;

public static class LissajouseLibrary
{
    #region 2D Components

    public static Vector3 Value2DXY(float time, int xKnots = 2, int yKnots = 2,
        float xOffset = 0.0f, float yOffset = 0.0f, float xScale = 1.0f, float yScale = 1.0f)
    {
        Vector3 position = new Vector3(
            xScale * ((Mathf.Cos(Mathf.Deg2Rad * (xKnots * time + xOffset)))),
            yScale * ((Mathf.Sin(Mathf.Deg2Rad * (yKnots * time + yOffset))))
            );
        return position;
    }

    /// <summary>
    /// Returns the time span in degrees after which the 2D figure repeats, for the cases it
    /// recognises: zero knots give 360, equal or divisible knots divide 360 by the smaller count,
    /// so 4 and 2 give 180, and anything else falls back to 360.
    /// </summary>
    public static float TimeMatch(int xKnots, int yKnots)
    {
        if (xKnots == 0 || yKnots == 0)
            return 360.0f;

        if (xKnots == yKnots)
            return 360.0f / xKnots;

        if (xKnots % yKnots == 0)
            return 360.0f / yKnots;

        if (yKnots % xKnots == 0)
            return 360.0f / xKnots;

        return 360.0f;
    }
    #endregion

    #region 3D Components
    public static Vector3 Value3DCSC(Vector3 knots, Vector3 amplitudes, Vector3 time, Vector3 offset)
    {
        return new Vector3(
            amplitudes.x * ((Mathf.Cos(Mathf.Deg2Rad * (time.x * knots.x + offset.x)))),
            amplitudes.y * ((Mathf.Sin(Mathf.Deg2Rad * (time.y * knots.y + offset.y)))),
            amplitudes.z * ((Mathf.Cos(Mathf.Deg2Rad * (time.z * knots.z + offset.z))))
            );
    }

    public static Vector3 Value3DCCS(Vector3 knots, Vector3 amplitudes, Vector3 time, Vector3 offset)
    {
        return new Vector3(
            amplitudes.x * ((Mathf.Cos(Mathf.Deg2Rad * (time.x * knots.x + offset.x)))),
            amplitudes.y * ((Mathf.Cos(Mathf.Deg2Rad * (time.y * knots.y + offset.y)))),
            amplitudes.z * ((Mathf.Sin(Mathf.Deg2Rad * (time.z * knots.z + offset.z))))
            );
    }

    #endregion
}
