/*
 * Generic list of waypoints whose type-specific subclass supplies each point's 2D position;
 * lookups wrap indices, and positions can be mapped into world space through a reference
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;

    [System.Serializable]
    public abstract class WaypointSet<T>
    {
        public ReferenceSpace Reference;
        public WaypointSetType Type;

        public List<T> Points = new List<T>();

		protected WaypointSet()
		{
		}

        public T Get(int index)
        {
            // Wraps any index: with 4 points, -1 becomes 3 and 5 becomes 1; an empty list makes
            // Points[index] throw.
            while (index < 0 && Points.Count > 0)
            {
                index += Points.Count;
            }
            if (Points.Count > 0)
            {
                index %= Points.Count;
            }
            return Points[index];
        }

        protected abstract Vector2 GetPosition(T value);

        public Vector2 GetPosition(int index, Transform reference = null)
        {
            // Global points, or a missing reference, return stored positions; otherwise they are
            // treated as local to the reference and converted with TransformPoint.
            if (Reference == ReferenceSpace.Global || reference == null)
            {
                return GetPosition(Get(index));
            }
            else
            {
                return reference.TransformPoint(GetPosition(Get(index)));
            }
        }

        public void DrawGizmos(Transform reference)
        {
            Gizmos.color = Color.blue;

            for (int i = 0; i < Points.Count; i++)
            {
                GizmoUtilities.DrawCircle(GetPosition(i, reference), 1, Color.blue);
                if (i > 0)
                {
                    Gizmos.DrawLine(GetPosition(i - 1, reference), GetPosition(i, reference));
                }
            }

            if (Points.Count > 1)
            {
                // Only a Loop draws the closing line, using the wrapped index -1 for the last
                // point.
                if (Type == WaypointSetType.Loop)
                {
                    Gizmos.DrawLine(GetPosition(-1, reference), GetPosition(0, reference));
                }
            }

            Gizmos.color = Color.white;
        }
    }
