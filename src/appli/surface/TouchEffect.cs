/*
 * Plays a short tap-feedback effect. init records where and when a touch happened, frame moves it
 * each tick and reports when it has run out, and draw paints it by id. Time is counted in 50 ms
 * steps from init, so the effect ends after eight steps, 400 ms.
 */
using System;
using mySystem.ui;
using mySystem.surface;
using appli.resource;
namespace appli.surface
{
	public class TouchEffect
	{
		public SurfaceBase surface_;

		public float x_;

		public float y_;

		public float vx_;

		public float vy_;

		public float ax_;

		public float ay_;

		public long time_;

		public long key_;

		public int id_;

		public System.Object arg_;

		protected long lastFrameTime_;

		public static readonly int ID_BUTTON = 0;

		public static readonly int ID_BUILDTAB = 1;

		public static readonly int ID_HUMAN = 2;

		public static readonly int ID_MAPCHIP = 3;

		public TouchEffect()
		{
		}

		public void  init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
		{
			init(surface, id, x, y, component, null);
		}

		public void  init(SurfaceBase surface, int id, float x, float y, TouchComponent component, System.Object arg)
		{
			surface_ = surface;
			id_ = id;
			x_ = x;
			y_ = y;
			time_ = lastFrameTime_ = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;
			arg_ = arg;
			key_ = 0;
			if (component != null)
				key_ = component.getKey();
			vx_ = vy_ = 0;
			ax_ = ay_ = 0;
		}

		public bool frame()
		{
			int time = 8;
			int now = (int) ((System.DateTime.Now.Ticks - 621355968000000000) / 10000 - time_) / 50;
			if (now >= time)
				return true;

			double previousX = vx_;
			double previousY = vy_;
			// Seconds since the previous frame, e.g. 0.02 after 20 ms. Position moves by the old
			// velocity times this, then velocity by acceleration times this; both start at zero,
			// so nothing moves unless the public fields are set after init.
			double timeRate = ((System.DateTime.Now.Ticks - 621355968000000000) / 10000 - lastFrameTime_) / 1000.0;

			x_ += (float) (vx_ * timeRate);
			y_ += (float) (vy_ * timeRate);

			// A velocity component that changes sign here is set to zero just below, so
			// deceleration stops the motion instead of reversing it.
			vx_ += (float) (ax_ * timeRate);
			vy_ += (float) (ay_ * timeRate);
			// 上がってたものが下がったら 0
			if ((previousX >= 0 && vx_ < 0) || (vx_ >= 0 && previousX < 0))
				vx_ = 0;
			if ((previousY >= 0 && vy_ < 0) || (vy_ >= 0 && previousY < 0))
				vy_ = 0;

			lastFrameTime_ = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;
			return false;
		}

		public void  draw(Graphics g)
		{
			float scale = surface_.getScaleRatio() / 100.0f;
			int now = (int) ((System.DateTime.Now.Ticks - 621355968000000000) / 10000 - time_) / 50;
			if (id_ == ID_BUTTON)
			{
				// For buttons, arg_ must be an object array holding the Image and a float array:
				// [0] and [1] the drawn size, [2] to [5] the source rectangle rounded to the
				// nearest int, and an optional [6] multiplying size and position alike.
				object[] o = (object[]) arg_;
				Image image = (Image) o[0];
				float[] param = (float[]) o[1];
				// Fades and grows each step: at step 4 with scale 1, alpha is 88 and the image is
				// 10 px wider and taller, shifted left and up by 5 so it stays centred.
				int alpha = 160 - 18 * now;
				if (alpha <= 0)
					return ;
				float cw = now * 2.5f * scale;
				float ch = now * 2.5f * scale;
				float dx = surface_.getX() + x_ * scale - cw / 2;
				float dy = surface_.getY() + y_ * scale - ch / 2;
				// 描画
				float dw = param[0] * scale;
				float dh = param[1] * scale;
				if (param.Length > 6)
				{
					// 拡大の場合
					float mux = param[6];
					cw *= mux;
					ch *= mux;
					dx *= mux;
					dy *= mux;
					dw *= mux;
					dh *= mux;
				}

				// Drawn additively with the fading alpha, then put back to plain replace so later
				// drawing is unaffected.
				g.setRenderMode(Graphics.OP_ADD,alpha, 255 - alpha);
				g.drawScaledImage(image, dx, dy, dw + cw, dh + ch, 
					(int) (param[2] + 0.5f), (int) (param[3] + 0.5f), (int) (param[4] + 0.5f), (int) (param[5] + 0.5f));
				g.setRenderMode(Graphics.OP_REPL, 255, 0);
			}
			else if (id_ == ID_BUILDTAB)
			{
			}
			else if (id_ == ID_HUMAN)
			{
				AppData apdat = AppData.getInstance();
			}
			else if (id_ == ID_MAPCHIP)
			{
			}
			return ;
		}
	}
}
