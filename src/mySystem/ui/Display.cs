/*
 * Holds numeric key codes 0 to 20 for the digit, star, pound, direction, select, soft, back and
 * menu keys, plus a setCurrent entry point taking a Frame.
 */
using UnityEngine;
using bririlin.unity.ui;
using mySystem.surface;
using mySystem.common;
using mySystem.util;

namespace mySystem.ui
{
	internal class Display 
	{
		/// <summary>
		/// Each digit key maps to its own digit, so KEY_0 through KEY_9 equal 0 through 9.
		/// </summary>
		public static readonly int KEY_0 = 0;
		public static readonly int KEY_1 = 1;
		public static readonly int KEY_2 = 2;
		public static readonly int KEY_3 = 3;
		public static readonly int KEY_4 = 4;
		public static readonly int KEY_5 = 5;
		public static readonly int KEY_6 = 6;
		public static readonly int KEY_7 = 7;
		public static readonly int KEY_8 = 8;
		public static readonly int KEY_9 = 9;
		public static readonly int KEY_ASTERISK = 10;
		public static readonly int KEY_POUND = 11;
		public static readonly int KEY_LEFT = 12;
		public static readonly int KEY_UP = 13;
		public static readonly int KEY_RIGHT = 14;
		public static readonly int KEY_DOWN = 15;
		public static readonly int KEY_SELECT = 16;
		public static readonly int KEY_SOFT1 = 17;
		public static readonly int KEY_SOFT2 = 18;
		public static readonly int KEY_BACK = 19;
		public static readonly int KEY_MENU = 20;

		public static void setCurrent(Frame frame)
		{
		}
	}

}
