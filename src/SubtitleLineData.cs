using UnityEngine;

[System.Serializable]
public class SubtitleLineData
{
    public float StartTime;
    public float EndTime;
    [TextArea(1,3)]
    public string Text;


    /// <summary>
    /// -1 if time is before, 0 if time is valid, 1 if time is after
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public int GetStateForTime(float time)
    {
        if (time < StartTime)
        {
            return -1;
        }
        else if (time >= StartTime)
        {
            if (EndTime < 0 || time < EndTime)
            {
                return 0;
            }
        }

        // An EndTime of exactly 0 with time at or past 0 also falls through to 0.
        if (EndTime > 0 && time >= EndTime)
        {
            return 1;
        }

        return 0;
    }
}
