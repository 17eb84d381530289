/*
 * A mutable, serializable pair of integers that serves as hex cell coordinates and as an inclusive
 * range, with value equality and arithmetic operators that each return a new instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;

[System.Serializable]
public class Point2Int
{
	public int X;
	public int Y;
	public Point2Int(int x, int y)
	{
		X = x;
		Y = y;
	}

	public Point2Int Clone()
	{
		return new Point2Int(X, Y);
	}
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('[');
		sb.Append(X);
		sb.Append(',');
		sb.Append(Y);
		sb.Append(']');
		return sb.ToString();
	}
	/// <summary>
	/// Swaps in place, changing this instance rather than returning a new one.
	/// </summary>
	public void Swap()
	{
		int temp = X;
		X = Y;
		Y = temp;
	}

	public int Max { get { return X > Y ? X : Y; } } 
	public int Min { get { return X < Y ? X : Y; } }
	/// <summary>
	/// Computed as a float, so (1,2) gives 1.5.
	/// </summary>
	public float Avg { get { return (X + Y) * 0.5f; } }

	public Point2Int Abs()
	{
		return new Point2Int(Mathf.Abs(X), Mathf.Abs(Y));
	}

	public override bool Equals(object obj)
	{
		if (obj is Point2Int)
		{
			Point2Int point = (Point2Int)obj;
			if (point.X == X && point.Y == Y)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The hash depends only on X and Y, matching Equals, so equal points hash alike; (1,2) gives
	/// 10 and (2,1) gives 9.
	/// </summary>
	public override int GetHashCode()
	{
		return X * Y + X * 2 + Y * 3;
	}

	public static Point2Int operator -(Point2Int a)
	{
		return new Point2Int(-a.X, -a.Y);
	}

	public static Point2Int operator +(Point2Int p1, Point2Int p2)
	{
		return new Point2Int(p1.X + p2.X, p1.Y + p2.Y);
	}

	public static Point2Int operator -(Point2Int p1, Point2Int p2)
	{
		return new Point2Int(p1.X - p2.X, p1.Y - p2.Y);
	}

	public static Point2Int operator *(int mul, Point2Int p)
	{
		return new Point2Int(p.X * mul, p.Y * mul);
	}

	public static Point2Int operator *(Point2Int p, int mul)
	{
		return new Point2Int(p.X * mul, p.Y * mul);
	}



	/// <summary>
	/// Two nulls compare equal, a single null compares unequal, and otherwise X and Y are compared,
	/// so == works on null operands without throwing.
	/// </summary>
	public static bool operator ==(Point2Int a, Point2Int b)
	{
		if (System.Object.ReferenceEquals(a, b))
		{
			return true;
		}

		if (((object)a == null) || ((object)b == null))
		{
			return false;
		}
		return a.X == b.X && a.Y == b.Y;
	}

	public static bool operator !=(Point2Int a, Point2Int b)
	{
		return !(a == b);
	}


	public static Point2Int operator + (Point2Int a, int i)
	{
		return new Point2Int(a.X + i, a.Y + i);
	}
	public static Point2Int operator - (Point2Int a, int i)
	{
		return new Point2Int(a.X - i, a.Y - i);
	}

	/// <summary>
	/// A fresh instance on each read, so a caller can change it without affecting anyone else.
	/// </summary>
	public static Point2Int Zero	{	get { return new Point2Int(0,0); }	}

}
