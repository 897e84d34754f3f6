/*
 * Graphics subclass whose setRenderMode override ignores its arguments and does nothing.
 */
using UnityEngine;
using mySystem.ui;
using appli.surface;

namespace mySystem.ui {
	/*
	 * Graphics2
	 * 
	 */
	public class Graphics2 : Graphics {
		public Graphics2() {
		}

		public override void setRenderMode(int op, int srcRatio, int dstRatio) {
		}
	}
}
