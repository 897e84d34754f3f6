using UnityEngine;
using appli.image;
using mySystem.image;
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

		public void setRenderMode(int op, int srcRatio, int dstRatio) {
		}
	}
}
