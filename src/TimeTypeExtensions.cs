using UnityEngine;
using System.Collections;

/*
static class TimeTypeExtensions - static conversions from TimeType to Time values

static class CoroutineUtil - some coroutine/iEnumator wrapper utilitiesy

*/
//shouldve been called timetypeconversions
public static class TimeTypeExtensions 
{
	/// <summary>
	/// Unknown TimeType values return 0.
	/// </summary>
	public static float Time(this TimeType type)
	{
		switch (type) 
		{
			case TimeType.Fixedtime:	return UnityEngine.Time.fixedTime;
			case TimeType.Realtime:		return UnityEngine.Time.realtimeSinceStartup;
			case TimeType.Gametime:		return UnityEngine.Time.time;
			default: return 0;
		}
	}
}

public static class CoroutineUtil
{
    /// <summary>
    /// Gametime uses Unity's scaled wait. Realtime ignores timeScale. Any other value falls through
    /// to the fixed-step wait.
    /// </summary>
    public static IEnumerator WaitForSeconds(float time, TimeType type)
    {
        if (type == TimeType.Gametime)
        {
            yield return new WaitForSeconds(time);
        }
        else if (type == TimeType.Realtime)
        {
            yield return WaitForSecondsRealtime(time);
        }
        else
        {
            yield return WaitForSecondsFixedtime(time);
        }
    }

    /// <summary>
    /// Measured in scaled Time.time but checked after each FixedUpdate, so it ends on a physics
    /// step. A time of zero or less yields nothing.
    /// </summary>
    public static IEnumerator WaitForSecondsFixedtime(float time)
    {
        float start = Time.time;
        WaitForFixedUpdate fwait = new WaitForFixedUpdate();
        while (Time.time < start + time)
        {
            yield return fwait;
        }
    }

    /// <summary>
    /// Checks once per frame against realtimeSinceStartup, so it still finishes while timeScale is
    /// 0.
    /// </summary>
    public static IEnumerator WaitForSecondsRealtime(float time)
    {
        float start = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Rearms a wait that is yielded again, so each yield waits its whole time anew.
    /// </summary>
    public static void CustomReset(this WaitForSecondsRealtime wait)
    {
        wait.Reset();
    }
}
