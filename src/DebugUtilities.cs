using UnityEngine;

//this allows us to use debug operations without the specter of "DEVELOPMENT BUILD" or whatever it's called
using Debug = UnityEngine.Debug;

/// <summary>
/// Debug logging and line drawing helpers.
/// </summary>
public static class DebugUtilities
{
    public static void LogErrorFullPath(string message, GameObject o)
    {
        string path = o.name;
        Transform p = o.transform;

        while (p.parent != null)  // Climb while there is a parent
        {
            p = p.parent;
            // Names are joined with a double-quote character as the separator, from the root down.
            path = p.name + "\"" + path;
        }

        Debug.LogError(message + " full path=" + path, o);
    }

    public static void DrawArrow(Vector3 position, Vector3 direction, Color color, float duration = -1, float length = 1, float backLength = 0.2f, float backAngle = 30)
    {
        Vector3 secondPoint = position + direction * length;

        //basically rotate that arrow around found in 2d to find out back angle direction
        float rotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        // The barb directions point back from the tip, turned 180 degrees and then backAngle to
        // either side.
        float rightAngle = rotation + 180 + backAngle;
        rightAngle *= Mathf.Deg2Rad;

        Vector3 right = new Vector3(Mathf.Cos(rightAngle), Mathf.Sin(rightAngle), 0);

        float leftAngle = rotation + 180 - backAngle;
        leftAngle *= Mathf.Deg2Rad;
        Vector3 left = new Vector3(Mathf.Cos(leftAngle), Mathf.Sin(leftAngle), 0);

        //got left and right direction, draw it
        if (duration <= 0)
        {
            Debug.DrawLine(position, secondPoint, color);
            Debug.DrawLine(secondPoint, secondPoint + right * backLength, color);
            Debug.DrawLine(secondPoint, secondPoint + left * backLength, color);
        }
        else
        {
            Debug.DrawLine(position, secondPoint, color, duration);
            Debug.DrawLine(secondPoint, secondPoint + right * backLength, color, duration);
            Debug.DrawLine(secondPoint, secondPoint + left * backLength, color, duration);
        }
    }

    public static void DrawCircleCastAll(Vector3 myPosition, Vector3 forward, float radius, float distance, Color color, float duration = -1)
    {
        //get point on the right side of the ray origin
        Vector3 right = Vector3.Cross(Vector3.forward, forward);
        Vector3 startPos1 = myPosition + right * radius;
        Vector3 endPos1 = myPosition + forward * distance + right * radius;

        //another one on the left side
        Vector3 startPos2 = myPosition - right * radius;
        Vector3 endPos2 = myPosition + forward * distance - right * radius;

        //if duration is < 0 then it is gonna be single frame
        if (duration < 0)
        {
            DrawCircle(myPosition, radius, color);
            DrawCircle(myPosition + forward * distance, radius, color);
            Debug.DrawLine(startPos1, endPos1, color);
            Debug.DrawLine(startPos2, endPos2, color);
        }
        else
        {
            DrawCircle(myPosition, radius, color, duration);
            DrawCircle(myPosition + forward * distance, radius, color, duration);
            Debug.DrawLine(startPos1, endPos1, color, duration);
            Debug.DrawLine(startPos2, endPos2, color, duration);
        }
    }

    //uses the drawlines function to make a circle
    public static void DrawCircle(Vector3 center, float radius, Color color, float duration = -1)
    {
        // Uses 8-degree segments, so a full circle is 45 lines.
        DrawArc(center, 0, 360, color, duration, radius, radius, 8);
    }

    //uses the drawlines function to make an arc
    public static void DrawArc(Vector3 center, float startAngle, float endAngle, Color color, float duration = -1, float startRadius = 1, float endRadius = 1, float degreesForSegment = 8)
    {
        //this is the angle b/t each segment, should be about 8 degrees or less (the lower, the spiffier)
        int count = Mathf.CeilToInt(Mathf.Abs(endAngle - startAngle) / degreesForSegment);

        float prevAngle = startAngle;
        float prevRadius = startRadius;
        for (int i = 1; i <= count; ++i)
        {
            //calculate the next angle
            float currAngle = startAngle + (endAngle - startAngle) * ((float)i / ((float)count));

            //calculate the next radius
            float currRadius = Mathf.Lerp(startRadius, endRadius, (float)i / ((float)count));

            Vector3 prevEdge = center + Quaternion.Euler(0, 0, prevAngle) * Vector3.right * prevRadius;
            Vector3 currEdge = center + Quaternion.Euler(0, 0, currAngle) * Vector3.right * currRadius;

            if (duration <= 0)
            {
                Debug.DrawLine(prevEdge, currEdge, color);
            }
            else
            {
                Debug.DrawLine(prevEdge, currEdge, color, duration);
            }

            prevRadius = currRadius;
            prevAngle = currAngle;
        }
    }


}
