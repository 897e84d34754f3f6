/*
 * Integer geometry helpers.
 */
namespace bririlin.unity.math
{
	public class BririlinMath
	{
		/// <summary>
		/// Whether the point (px, py) lies in the rectangle at (x, y) of size w by h; the left and
		/// top edges are inside, the right and bottom edges (x + w, y + h) are outside.
		/// </summary>
		public static bool checkHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}
	}
}
