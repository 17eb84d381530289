/*
 * Hex-grid math for axial coordinates held in Point2Int: it turns cells into 2D positions at three
 * scales, maps positions back to cells by cube rounding, and lists cells by ring, distance, line
 * or rectangular area. Uniform positions use XOffset and YOffset, and the Normalized ones divide
 * these by the square root of three so that neighbouring centres sit one unit apart.
 * GetCellIDForPosition inverts the normalized mapping through HexRound, which relies on the cube
 * conversions and CubeRound. AxialDirections drives the ring, side and neighbour helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HexLibrary
{
	public const float Sqrt3 = 1.73205080756887729352f;
	public const float Sqrt3Thirds = Sqrt3 / 3.0f;
	public const float Sqrt3Half = Sqrt3 / 2.0f;
	public const float TwoThirds = 2.0f / 3.0f;

	/// <summary>
	/// One step in axial x moves 1.5 right and half a hex height up, so tile (1,0) has its uniform
	/// centre at (1.5, 0.866), and with a radius of 2 GetPositionForTile gives (3, 1.732).
	/// </summary>
	public readonly static Vector2 XOffset = new Vector2(1.5f, Sqrt3Half);
	public readonly static Vector2 YOffset = new Vector2(0, Sqrt3); // Y is walked through logically, so its basically just the height of the hex.
	
	
	/// <summary>
	/// These are XOffset and YOffset divided by Sqrt3, so every neighbour is exactly one unit away;
	/// tile (2,1) maps to (1.732, 2).
	/// </summary>
	public readonly static Vector2 XOffsetNormalized = new Vector2(Sqrt3Half, 1 / 2.0f);
	public readonly static Vector2 YOffsetNormalized = new Vector2(0, 1);

	/// <summary>
	/// Cell (x,y) maps to vertex coordinates x*(1,1)+y*(-1,2), so cell (1,0) becomes (1,1) and cell
	/// (0,1) becomes (-1,2).
	/// </summary>
	public readonly static Point2Int XCellToVertex = new Point2Int(1, 1);
	public readonly static Point2Int YCellToVertex = new Point2Int(-1, 2);

	/// <summary>
	/// Used by GetHexRectCellIDs on alternating columns: X is added to the column's upper y bound
	/// and Y to its lower bound.
	/// </summary>
	public readonly static Point2Int[] HexRectForwardOffsetLimits = new[] { new Point2Int(0, -1), new Point2Int(-1, 0) };
	public readonly static Point2Int[] HexRectBackwardOffsetLimits = new[] { new Point2Int(1, 0), new Point2Int(0, 1) };


	/// <summary>
	/// The index order is shared by the ring walk in GetRingCellIndices and by the HexSide casts in
	/// ToPoint2Int and ToHexSide.
	/// </summary>
	public readonly static Point2Int[] AxialDirections = new[]
	{
		new Point2Int(1 ,0),	//1 TopRight
		new Point2Int(0 ,1),	//2 Top
		new Point2Int(-1,1),	//3 Top Left
		new Point2Int(-1 ,0),	//4 Bottom Left
		new Point2Int(0 ,-1),	//5 Bottom 
		new Point2Int(1 ,-1)	//6 Bottom Right
	};
	
	/// <summary>
	/// Corners of a hex whose centre-to-corner radius is 1, starting at the right corner and going
	/// counter-clockwise; CorridorOffset averages neighbouring entries.
	/// </summary>
	public readonly static Vector2[] VertexOffsets = new[]
	{
		new Vector2(1 ,0),				//0 Right
		new Vector2(1/2f ,Sqrt3Half),	//1 TopRight
		new Vector2(-1 / 2f,Sqrt3Half),	//2 TopLeft
		new Vector2(-1 ,0),				//3 Left
		new Vector2(-1/2f ,-Sqrt3Half),	//4 BottomLeft
		new Vector2(1 / 2f ,-Sqrt3Half),//5 BottomRight
	};
	
	public class Point3Int
	{
		public Point3Int(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public int X;
		public int Y;
		public int Z;
	}

	/// <summary>
	/// Collects cell columns from origin.X+minx to origin.X+maxx; only X is offset by origin, and
	/// the y bounds are used as given. Forward columns lower the lower bound and then the upper
	/// bound by one, in turn, and backward columns raise the upper bound and then the lower one, so
	/// the range shifts one step every two columns against the axial skew. With miny 0 and maxy 2,
	/// columns 0 to 3 take y 0..2, -1..2, -1..1 and -2..1, and columns -1 and -2 take 0..3 and
	/// 1..3.
	/// </summary>
	public static List<Point2Int> GetHexRectCellIDs(Point2Int origin, int minx, int maxx, int miny, int maxy)
	{
		List<Point2Int> ids = new List<Point2Int>();

		int currentMinY = miny;
		int currentMaxY = maxy;
		//Forward 
		for (int x = 0; x <= maxx; x++)
		{
			int currentX = origin.X + x;
			if (x > 0)
			{
				var offsets = HexLibrary.HexRectForwardOffsetLimits[(x + 1) % 2];
				currentMaxY += offsets.X;
				currentMinY += offsets.Y;
			}
			for (int y = currentMinY; y <= currentMaxY; y++)
			{
				ids.Add(new Point2Int(currentX, y));
			}
		}
		currentMinY = miny;
		currentMaxY = maxy;
		//Backward
		for (int x = -1; x >= minx; x--)
		{
			int currentX = origin.X + x;
			if (x < 0)
			{
				var offsets = HexLibrary.HexRectBackwardOffsetLimits[(Mathf.Abs(x) +1) % 2];
				currentMaxY += offsets.X;
				currentMinY += offsets.Y;
			}
			for (int y = currentMinY; y <= currentMaxY; y++)
			{
				ids.Add(new Point2Int(currentX, y));
			}
		}

		return ids;
	}

	/// <summary>
	/// Expects a position in normalized units, where neighbouring centres are one apart; a uniform
	/// or radius-scaled position must be divided down first.
	/// </summary>
	public static Point2Int GetCellIDForPosition(Vector2 v)
	{
		// Double ZigZag column circumference, which is actuall world space;
		float x = v.x / XOffsetNormalized.x;
		// Subtracts the half step of y that each x adds, so (1.732, 2) gives x 2 and y 1 before
		// rounding.
		float y = (v.y - XOffsetNormalized.y * x) / YOffsetNormalized.y;

		return HexLibrary.HexRound(x, y);
	}

	public static Vector3 AxialToCube(Vector2 hex)
	{
		float X = hex.x;
		float Z = hex.y;
		float Y = -X - Z;
		return new Vector3(X, Y, Z);
	}

	public static Vector2 CubeToAxial(Vector3 cube)
	{
		float X = cube.x;
		float Z = cube.z;
		return new Vector2(X, Z);
	}
	/// <summary>
	/// Rounds a fractional axial position to the nearest cell by way of cube coordinates, where
	/// rounding can keep x+y+z at zero.
	/// </summary>
	public static Point2Int HexRound(float x, float y)
	{
		Vector3 cube = AxialToCube(new Vector2(x, y));
		cube = CubeRound(cube);
		Vector2 axial = CubeToAxial(cube);
		return new Point2Int(Mathf.RoundToInt(axial.x), Mathf.RoundToInt(axial.y));
	}

	public static Vector3 CubeRound(Vector3 cube)
	{
		float rx = Mathf.Round(cube.x);
		float ry = Mathf.Round(cube.y);
		float rz = Mathf.Round(cube.z);

		float x_diff = Mathf.Abs(rx - cube.x);
		float y_diff = Mathf.Abs(ry - cube.y);
		float z_diff = Mathf.Abs(rz - cube.z);

		// Rounding each axis alone can break x+y+z = 0, so the axis with the largest rounding
		// error is recomputed from the other two. For (0.6,-0.3,-0.3) the plain rounds give
		// (1,0,0); x moved most (0.4), so it becomes 0 and the result is (0,0,0). On a tie the
		// later axis is recomputed.
		if (x_diff > y_diff && x_diff > z_diff)
		{
			rx = -ry - rz;
		}
		else if (y_diff > z_diff)
		{
			ry = -rx - rz;
		}
		else
		{
			rz = -rx - ry;
		}

		return new Vector3(rx, ry, rz);
	}

	public static Point2Int CellToVertexPoint2Int(this Point2Int point)
	{
		return point.X * HexLibrary.XCellToVertex + point.Y * HexLibrary.YCellToVertex;
	}

	/// <summary>
	/// Uses the HexSide value as an index into AxialDirections, so it must be 0 to 5.
	/// </summary>
	public static Point2Int ToPoint2Int(this HexSide hexSide)
	{
		return AxialDirections[(int)hexSide];
	}
	/// <summary>
	/// A linear search by value in which only the six unit directions match; anything else, such as
	/// (2,0), logs an error and falls back to TopRight.
	/// </summary>
	public static HexSide ToHexSide(this Point2Int point)
	{
		for (int i = 0; i < HexLibrary.AxialDirections.Length; i++)
		{
			if (HexLibrary.AxialDirections[i].Equals(point))
			{
				return (HexSide)i;
			}
		}
		Debug.LogError("Invalid point " + point.ToString());
		return HexSide.TopRight;
	}

	/// <summary>
	/// Treats X and Y as an inclusive range; Random.Range with ints excludes its upper bound, hence
	/// the +1, so (2,4) yields 2, 3 or 4.
	/// </summary>
	public static int RandomInclusive(this Point2Int point)
	{
		return UnityEngine.Random.Range(point.X, point.Y + 1);
	}

	/// <summary>
	/// The midpoint between corner index and the next corner, with 5 wrapping to 0; index 0 gives
	/// (0.75, 0.433). The index must be 0 to 5.
	/// </summary>
	public static Vector2 CorridorOffset(int index)
	{
		return (HexLibrary.VertexOffsets[index] + HexLibrary.VertexOffsets[(index + 1) % HexLibrary.VertexOffsets.Length]) / 2.0f;
	}

	public static Vector2 GetPositionForTileUniformNormalized(this Point2Int p)
	{
		return GetPositionForTileUniformNormalized(p.X, p.Y);
	}

	public static Vector2 GetPositionForTileUniformNormalized(int x, int y)
	{
		return x * XOffsetNormalized + y * YOffsetNormalized;
	}

	public static Vector2 GetPositionForTileUniformNormalizedFloat(float x, float y)
	{
		return x * XOffsetNormalized + y * YOffsetNormalized;
	}

	public static Vector2 GetPositionForTileNormalized(int x, int y, float tileRadius)
	{
		return GetPositionForTileUniformNormalized(x, y) * tileRadius;
	}

	public static Vector2 GetPositionForTileNormalized(int x, int y, float tileRadius, Vector2 centerOffset)
	{
		return GetPositionForTileNormalized(x, y, tileRadius) + centerOffset;
	}

	public static Vector2 GetPositionForTileUniform(this Point2Int p)
	{
		return GetPositionForTileUniform(p.X, p.Y);
	}

	public static Vector2 GetPositionForTileUniform(int x, int y)
	{
		return x * XOffset + y * YOffset;
	}

	public static Vector2 GetPositionForTile(int x, int y, float tileRadius)
	{
		return GetPositionForTileUniform(x, y) * tileRadius;
	}

	public static Vector2 GetPositionForTile(int x, int y, float tileRadius, Vector2 centerOffset)
	{
		return GetPositionForTile(x, y, tileRadius) + centerOffset;
	}

	/// <summary>
	/// True when the destination lies on one of the three axial lines through the source: same x,
	/// same y, or x+y unchanged (diffX == -diffY). (0,0) to (3,-3) passes, (0,0) to (2,1) does not,
	/// and the source itself counts.
	/// </summary>
	public static bool IsDestinationReachableLinear(int sx, int sy, int dx, int dy)
	{
		int diffX = dx - sx;
		int diffY = dy - sy;
		if (diffX == 0 || diffY == 0)
		{
			return true;
		}
		if (diffX == -diffY)
		{
			return true;
		}
		return false;
	}		

	/// <summary>
	/// Unlike AxialToCube, which puts the derived coordinate in Y, this puts it in zc.
	/// </summary>
	public static void AxialToCubeCoordinates(int x, int y, out int xc, out int yc, out int zc)
	{
		xc = x;
		yc = y;
		zc = -x - y;
	}

	public static int AxialDistance(int srcX, int srcY, int destX, int destY)
	{
		// Half the summed differences of the three cube coordinates, the third being -(x+y); (0,0)
		// to (2,-1) gives (2+1+1)/2 = 2.
		return (Mathf.Abs(srcX - destX) + Mathf.Abs(srcY - destY) + Mathf.Abs((srcX + srcY) - (destX + destY))) / 2;
	}

	/// <summary>
	/// Returns the cells at exactly ringRadius steps: the centre alone for 0 or less, the six
	/// neighbours in AxialDirections order for 1, and otherwise 6*ringRadius cells.
	/// </summary>
	public static Point2Int[] GetRingCellIndices(Point2Int center, int ringRadius)
	{
		int x = center.X;
		int y = center.Y;
		Point2Int[] indices = new Point2Int[6 * Mathf.Max(ringRadius, 0)];
		int i = 0;
		if (ringRadius <= 0)
		{
			indices = new Point2Int[1];
			indices[0] = center;
		}
		else if (ringRadius == 1)
		{
			indices = new Point2Int[6];
			for (int dir = 0; dir < 6; dir++)
			{
				indices[dir] = center + HexLibrary.AxialDirections[dir];
			}
		}
		else
		{
			// Starting at the corner centre+(r,0), each of the six loops walks ringRadius cells
			// along one side up to the next corner; for r=2 around (0,0) the first two sides give
			// (2,0),(1,1) and (0,2),(-1,2), and the last gives (2,-2),(2,-1).
			int _x = x + ringRadius;
			int _y = y;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x - dir, _y + dir);
				i++;
			}

			_x = x;
			_y = y + ringRadius;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x - dir, _y);
				i++;
			}

			_x = x - ringRadius;
			_y = y + ringRadius;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x, _y - dir);
				i++;
			}

			_x = x - ringRadius;
			_y = y;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x + dir, _y - dir);
				i++;
			}

			_x = x;
			_y = y - ringRadius;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x + dir, _y);
				i++;
			}

			_x = x + ringRadius;
			_y = y - ringRadius;
			for (int dir = 0; dir < ringRadius; dir++)
			{
				indices[i] = new Point2Int(_x, _y + dir);
				i++;
			}
		}

		return indices;
	}

	/// <summary>
	/// Gets rect containing all positions.
	/// </summary>
	/// <param name="left">X is the limit</param>
	/// <param name="bottom">Y is the limit</param>
	/// <param name="right">X is the limit</param>
	/// <param name="top">Y is the limit</param>
	public static Point2Int[] GetRectCellIndices(Point2Int left, Point2Int bottom, Point2Int right, Point2Int top)
	{

		int l = left.X;
		int r = right.X;
		int b = bottom.Y;
		int t = top.Y;

		// We use normalized to correctly compare move distances later on
		Vector3 leftPosition = GetPositionForTileUniformNormalized(left);
		float leftX = leftPosition.x;

		Vector3 rightPosition = GetPositionForTileUniformNormalized(right);
		float rightX = rightPosition.x;

		// topY takes the smaller y of left and bottom and bottomY the larger y of right and top,
		// so a kept cell's y runs from topY up to bottomY.
		float topY = Mathf.Min(leftPosition.y, GetPositionForTileUniformNormalized(bottom).y);
		float bottomY = Mathf.Max(rightPosition.y, GetPositionForTileUniformNormalized(top).y);

		List<Point2Int> indices = new List<Point2Int>();

		// The scan covers a square of axial cells centred on (0,0), from -2*rectLimit to
		// 2*rectLimit on both axes, and keeps each one whose normalized centre falls inside the
		// box; a limit of 3 tests 13*13 = 169 cells.
		int rectLimit = Mathf.Max(Mathf.Max(r, t), Mathf.Abs(Mathf.Min(l, b)));

		for (int ix = -rectLimit * 2; ix <= rectLimit * 2; ix++)
		{
			for (int iy = -rectLimit * 2; iy <= rectLimit * 2; iy++)
			{
				Point2Int i = new Point2Int(ix, iy);
				Vector3 positionInRect = GetPositionForTileUniformNormalized(i);
				if (leftX <= positionInRect.x && positionInRect.x <= rightX &&
					topY <= positionInRect.y && positionInRect.y <= bottomY)
				{
					indices.Add(i);
				}
			}
		}
		return indices.ToArray();
	}
}
