/*
 * Runs the tap-feedback effects: addEffect starts one for a surface, frame advances them and drops
 * the ones that have run out, draw paints them (their positions are screen pixels), and
 * removeSurface drops those of a surface whose layout changed.
 */
using System.Collections.Generic;
using mySystem.surface;
using mySystem.ui;

namespace appli.surface
{
	public class TouchEffectManager
	{
		private static TouchEffectManager instance_;

		private List<TouchEffect> effects_ = new List<TouchEffect>();

		public static TouchEffectManager getInstance()
		{
			if (instance_ == null)
			{
				instance_ = new TouchEffectManager();
			}
			return instance_;
		}

		public TouchEffect addEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
		{
			TouchEffect effect = new TouchEffect();
			effect.init(surface, id, x, y, component, arg);
			effects_.Add(effect);
			return effect;
		}

		public void frame()
		{
			for (int i = effects_.Count - 1; i >= 0; i--)
			{
				if (effects_[i].frame())
				{
					effects_.RemoveAt(i);
				}
			}
		}

		public void draw(Graphics g)
		{
			int scale = g.getScale();
			int ox = g.getOriginX();
			int oy = g.getOriginY();
			g.scale(100);
			g.setOrigin(0, 0);
			for (int i = 0; i < effects_.Count; i++)
			{
				effects_[i].draw(g);
			}
			g.scale(scale);
			g.setOrigin(ox, oy);
		}

		public void removeSurface(SurfaceBase surface)
		{
			effects_.RemoveAll(e => e.surface_ == surface);
		}
	}
}
