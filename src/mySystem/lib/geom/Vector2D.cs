/*
 * A mutable pair of int coordinates. Callers often keep positions in 1/4096 fixed point and use
 * div/mul to move between that and plain pixels.
 */
namespace mySystem.lib.geom
{
	public class Vector2D
	{
		public int x;
		public int y;

		public Vector2D()
		{
		}

		public Vector2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public Vector2D(Vector2D v)
		{
			this.x = v.x;
			this.y = v.y;
		}

		/// <summary>Takes the coordinates of v.</summary>
		public void copy(Vector2D v)
		{
			x = v.x;
			y = v.y;
		}

		/// <summary>Divides both coordinates by d (integer division).</summary>
		public void div(int d)
		{
			x /= d;
			y /= d;
		}

		/// <summary>Multiplies both coordinates by m.</summary>
		public void mul(int m)
		{
			x *= m;
			y *= m;
		}

		public void setPos(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
