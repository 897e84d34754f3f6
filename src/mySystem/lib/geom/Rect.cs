/*
 * An int rectangle: top-left x, y and size w, h (MyCanvas.drawAreaRect, hit rectangles).
 */
namespace mySystem.lib.geom
{
	public class Rect
	{
		public int x;
		public int y;
		public int w;
		public int h;

		public Rect()
		{
		}

		public Rect(int x, int y, int w, int h)
		{
			set(x, y, w, h);
		}

		public void set(int x, int y, int w, int h)
		{
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
		}

		/// <summary>A new vector at the centre (integer halves of w and h).</summary>
		public Vector2D getCenter()
		{
			return new Vector2D(x + w / 2, y + h / 2);
		}
	}
}
