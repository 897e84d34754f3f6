/*
 * One sprite frame: which image (imageID), where to draw it relative to the object (x, y), and the
 * source rectangle in the image (u, v, w, h). MyCanvas.drawImage(g, img, sprite, offx, offy) draws
 * it; animeID, animeState and drawFlag are animation and visibility state the objects keep here.
 */
namespace mySystem.lib.graphics
{
	public class MySprite
	{
		public int imageID;
		public int x;
		public int y;
		public int u;
		public int v;
		public int w;
		public int h;
		public int animeID;
		public int animeState;
		public bool drawFlag = true;

		/// <summary>A frame of image 0.</summary>
		public MySprite(int x, int y, int u, int v, int w, int h) : this(0, x, y, u, v, w, h)
		{
		}

		public MySprite(int imageID, int x, int y, int u, int v, int w, int h)
		{
			this.imageID = imageID;
			this.x = x;
			this.y = y;
			this.u = u;
			this.v = v;
			this.w = w;
			this.h = h;
		}
	}
}
