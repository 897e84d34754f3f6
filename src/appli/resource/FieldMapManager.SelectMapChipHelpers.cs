/*
 * Handlers for steps of map-chip selection: two run a first-time fixed event when checkExeEvent
 * allows it, then queue the card-use window or switch to work selection, ending the step via
 * selectMapChipExeNum_. initHotelList builds the selected panel's hotel choices, and
 * drawDeleteButton draws a touchable button.
 */
using mySystem.ui;
using appli.script;
using mySystem.surface;
using appli.surface;
using UnityEngine;

namespace appli.resource
{
	public partial class FieldMapManager
	{
		/**
		 * カード使用メニュー
		 */
		private void  updateSelectMapChipUseCard()
		{
			if (ap_.checkExeEvent(AppData.EVENT_FIRST_CARD))
			{
				ap_.exeFixedEvent(AppData.EVENT_FIRST_CARD);
			}
			ap_.subEvent.Add(EventWindow.createUseCardWindow(PRO_USE_CARD_MODE));
			selectMapChipExeNum_ = SELECT_MAP_CHIP_END;
		}
		
		/**
		 * 職業選択
		 */
		private void  updateSelectMapChipWork()
		{
			if (ap_.checkExeEvent(AppData.EVENT_FIRST_WORK_SELECT))
			{
				ap_.exeFixedEvent(AppData.EVENT_FIRST_WORK_SELECT);
			}
			proExeNum_ = PRO_WORK_SELECT;
			workSelectExeNum_ = WORK_SELECT_WINDOW;
			selectMapChipExeNum_ = SELECT_MAP_CHIP_END;
		}
		
		/**
		 * 宿泊施設リストを初期化
		 */
		private void  initHotelList()
		{
			hotelSelectList_ = new System.Collections.Generic.List<object>();
			int hotelType = - 1;
			// Hotel chip levels 1, 2 and 3 map to hotel types 0, 1 and 2; any other chip type
			// leaves -1.
			if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_1)
				hotelType = 0;
			if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_2)
				hotelType = 1;
			if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_3)
				hotelType = 2;
			int num = 0;
			for (int i = 0; i < ap_.player.openDish.Length; i++)
			{
				if (ap_.player.openDish[i] == AppData.YES && (ap_.hotelList[i]).hotelType == hotelType)
				{
					int connNum = 0;
					// Index i is added only when no setHotelInfo record on this panel has i as its
					// first element, so hotels already set on the panel are left out.
					for (int j = 0; j < selectPanel_.setHotelInfo.Count; j++)
					{
						int[] panelInfo = (int[]) selectPanel_.setHotelInfo[j];
						if (panelInfo[0] == i)
						{
							connNum++;
						}
					}
						
					if (connNum == 0)
					{
						hotelSelectList_.Add(new int[]{i});
						num++;
					}
				}
			}
		}

		/**
		* 解除ボタンを表示
		*/
		private void  drawDeleteButton(Graphics g, int winW, int winH)
		{
			// The 74×27 button is centred horizontally and starts 14 pixels above winH, so it
			// extends 13 below it.
			int btnX = winW / 2 - 37;
			int btnY = winH - 14;
			g.setColor(41, 107, 196);
			gc_.fillRect(g, btnX, btnY, 74, 27);
			g.setColor(Graphics.WHITE);
			g.drawString("解除", btnX + 37 + MyCanvas.drawOffsetPos_x, btnY + 13 + MyCanvas.drawOffsetPos_y, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
			
			GameView.addTouch(g, 4, btnX + MyCanvas.drawOffsetPos_x, btnY + MyCanvas.drawOffsetPos_y, 74, 27, GameView.KEYID_1, TouchOption.create().margin(20, 20, 5, 10));
		}
	}
}
