/*
 * Unity component that reports the current application's width and height and keeps two soft key
 * labels: the left one at SOFT_KEY_1 and the right one at SOFT_KEY_2.
 */
using bririlin.unity.ui;
using mySystem.common;
using mySystem.surface;
using mySystem.util;
using UnityEngine;

namespace mySystem.ui
{
	public class Frame : MonoBehaviour
	{
		public static readonly int SOFT_KEY_1 = 0;
		public static readonly int SOFT_KEY_2 = 1;

		protected string[] softLabels_;

		// Unity:
		protected virtual void Start()
		{
			softLabels_ = new string[]{string.Empty, string.Empty};
        }

		public int getWidth()
		{
			return IApplication.getCurrentApp().getWidth();
		}

		public int getHeight()
		{
			return IApplication.getCurrentApp().getHeight();
		}

		public string getSoftLabelR()
		{
			return softLabels_[SOFT_KEY_2];
		}

		public string getSoftLabelL()
		{
			return softLabels_[SOFT_KEY_1];
		}

		/// <summary>
		/// softLabels_ exists only after Start has run, and key must be 0 or 1.
		/// </summary>
		public void setSoftLabel(int key, string label)
		{
			softLabels_[key] = label;
		}
	}

}
