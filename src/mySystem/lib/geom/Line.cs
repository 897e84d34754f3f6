/*
 * A line segment from startPos to endPos (MyCanvas.drawLine draws it).
 */
namespace mySystem.lib.geom
{
	public class Line
	{
		public Vector2D startPos = new Vector2D();
		public Vector2D endPos = new Vector2D();
	}
}
