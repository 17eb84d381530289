// Stand-in for the A* Pathfinding Project's integer coordinates: Int3 (world position * 1000) and Int2.
using System;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Holds only part of the library's Int3, which also has members such as magnitude,
    /// sqrMagnitude and scaling operators; this stub lacks them, so code that uses them will not
    /// compile against it.
    /// </summary>
    public struct Int3 : IEquatable<Int3>
    {
        public const float FloatPrecision = 1000f;
        public const float PrecisionFactor = 0.001f;

        public int x, y, z;

        public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public Int3(Vector3 position)
        {
            x = (int)Math.Round(position.x * FloatPrecision);
            y = (int)Math.Round(position.y * FloatPrecision);
            z = (int)Math.Round(position.z * FloatPrecision);
        }

        public static explicit operator Int3(Vector3 v) { return new Int3(v); }
        public static explicit operator Vector3(Int3 v) { return new Vector3(v.x * PrecisionFactor, v.y * PrecisionFactor, v.z * PrecisionFactor); }

        public static Int3 operator +(Int3 a, Int3 b) { return new Int3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Int3 operator -(Int3 a, Int3 b) { return new Int3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static bool operator ==(Int3 a, Int3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Int3 a, Int3 b) { return !(a == b); }

        /// <summary>Length in Int3 units (1000 per world unit), rounded: the cost of moving this far.</summary>
        public int costMagnitude { get { return (int)Math.Round(Math.Sqrt((double)x * x + (double)y * y + (double)z * z)); } }

        public bool Equals(Int3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Int3 && this == (Int3)obj; }
        public override int GetHashCode() { return x * 73856093 ^ y * 19349669 ^ z * 83492791; }
        public override string ToString() { return "( " + x + ", " + y + ", " + z + ")"; }
    }

    public struct Int2
    {
        public int x, y;

        public Int2(int x, int y) { this.x = x; this.y = y; }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }
}
