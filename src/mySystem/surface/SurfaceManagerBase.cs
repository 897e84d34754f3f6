/*
 * Keeps the touch surfaces (later ones lie over earlier ones) and runs them for the frame: each
 * frame the layout is fitted to the screen, the touch is handed to the components of the top-most
 * surface that takes it, and every surface is painted with its own scale while it registers its
 * touch components anew.
 */
using System.Collections.Generic;
using bririlin.unity.ui;
using mySystem.ui;

namespace mySystem.surface
{
	public class SurfaceManagerBase
	{
		protected List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();

		/// <summary>Sizes the surfaces for the screen: here each one covers all of it.</summary>
		public virtual void adjustSurfaceLayout()
		{
			IApplication app = IApplication.getCurrentApp();
			for (int i = 0; i < surfaceList_.Count; i++)
			{
				surfaceList_[i].setLocation(0, 0);
				surfaceList_[i].setSize(app.getWidth(), app.getHeight());
			}
		}

		/// <summary>
		/// The frame's touch: reads the input on every surface and gives it to the components, the
		/// top surface and the highest priority first, until one component takes it; then the
		/// surfaces send their touch events.
		/// </summary>
		internal void processTouch()
		{
			adjustSurfaceLayout();
			bool taken = false;
			for (int i = surfaceList_.Count - 1; i >= 0; i--)
			{
				SurfaceBase surface = surfaceList_[i];
				surface.doBegin();
				for (int j = surface.getComponentLength() - 1; j >= 0 && !taken; j--)
				{
					taken = surface.doEvent(surface.getComponent(j));
				}
				surface.doEnd();
			}
		}

		/// <summary>Paints the surfaces, bottom first, each at its scale, registering their touch components.</summary>
		public virtual void draw(Graphics g)
		{
			int scale = g.getScale();
			for (int i = 0; i < surfaceList_.Count; i++)
			{
				SurfaceBase surface = surfaceList_[i];
				g.scale(surface.getScaleRatio());
				g.setOrigin(0, 0);
				surface.beginTouchRegist(g);
				surface.clearTouchComponent();
				surface.draw(g);
				surface.endTouchRegist(g);
			}
			g.scale(scale);
			g.setOrigin(0, 0);
		}

		/// <summary>Outlines every touch component of the surfaces.</summary>
		public virtual void drawComponents(Graphics g)
		{
			int scale = g.getScale();
			g.setColor(255, 0, 0);
			for (int i = 0; i < surfaceList_.Count; i++)
			{
				SurfaceBase surface = surfaceList_[i];
				g.scale(surface.getScaleRatio());
				g.setOrigin(0, 0);
				for (int j = 0; j < surface.getComponentLength(); j++)
				{
					TouchComponent c = surface.getComponent(j);
					g.drawRect(c.x, c.y, c.width, c.height);
				}
			}
			g.scale(scale);
			g.setOrigin(0, 0);
		}

		public void onKeyDown(int key)
		{
			for (int i = 0; i < surfaceList_.Count; i++)
			{
				surfaceList_[i].onKeyDown(key);
			}
		}

		public void onKeyUp(int key)
		{
			for (int i = 0; i < surfaceList_.Count; i++)
			{
				surfaceList_[i].onKeyUp(key);
			}
		}
	}
}
