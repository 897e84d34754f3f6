/*
 * Device attributes. Only the vibrator is used: switching it on vibrates the handset
 * (Handheld.Vibrate), switching it off records that it is off.
 */
using UnityEngine;

namespace mySystem.ui
{
	public class PhoneSystem
	{
		public const int DEV_VIBRATOR = 0;

		public const int ATTR_VIBRATOR_OFF = 0;
		public const int ATTR_VIBRATOR_ON = 1;

		private static int[] attributes_ = new int[DEV_VIBRATOR + 1];

		public static void setAttribute(int device, int attr)
		{
			if (device == DEV_VIBRATOR && attr == ATTR_VIBRATOR_ON && attributes_[device] != ATTR_VIBRATOR_ON)
			{
				Handheld.Vibrate();
			}
			attributes_[device] = attr;
		}
	}
}
