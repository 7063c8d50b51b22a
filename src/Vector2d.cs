using System;

/// <summary>
/// A point in double precision: MapLocation's cartographic x (from longitude) and y (from
/// latitude) in metres.
/// </summary>
[Serializable]
public struct Vector2d
{
		public double x;
		public double y;

		public Vector2d(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
}
