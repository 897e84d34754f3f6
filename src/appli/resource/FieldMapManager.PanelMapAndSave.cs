/*
 * Draws the field map panel, spawns vehicles with randomly chosen passengers, and writes or reads
 * the manager's state. drawPanelMap first refreshes the off-screen layers; updateOffscreenMap
 * redraws the base map only when the camera has moved or a redraw is forced. It then draws flat
 * chips directly and queues tall chips, vehicles, humans and workers through insertGameObject.
 * After Zsort it draws the queue in order, adds tint, icons and balloons, and empties the
 * per-frame lists (ZSrotList, drawWorker_, connectInfo_). Positions are fixed-point values scaled
 * by 4096, and save and load must handle the fields in the same order.
 */
namespace appli.resource
{
	using System;
	using System.Collections.Generic;

	using appli.obj;
	using appli.objectBase;
	using appli.script;
	using appli.surface;

	using mySystem.io;
	using mySystem.lib.geom;
	using mySystem.surface;
	using mySystem.ui;
	using mySystem.util;

	public partial class FieldMapManager
	{
		private void drawPanelMap(Graphics g, bool flash)
		{
			// Map height is the game height minus the soft-key bar, the top offset and two fixed
			// bars of 15 and 18 pixels; fillTimeZoneColor subtracts the same amounts.
			MAP_VIEW_AREA_H = view_.getGameHeight() - view_.getSideSoftHeight() - MAP_VIEW_AREA_Y - 15 - 18;

			flash = true;

			// The off-screen layers are refreshed before this method sets its camera and clip,
			// because updateOffscreenMap sets and then resets its own camera and draw area.
			updataOffScreen(g, flash);
			MyCanvas.unuseCamera();
			MyCanvas.setDrawArea(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);
			// camX_/camY_ are whole pixels; multiplying by 4096 gives the fixed-point units used
			// by the camera and by vehicle and human positions.
			MyCanvas.setCamera(new Vector2D(this.camX_ * 4096, this.camY_ * 4096));
			MyCanvas.useCamera();

			MapChip2 cursorChip = getMapChip();
			// The map scale is restored only after all camera-space drawing is done.
			int oldScale = g.getScale();
			// scale_ is a percentage applied on top of the view ratio, so scale_ 150 with ratio 2
			// gives 3.
			g.scale(scale_ * view_.getScaleRatio() / 100, false);


			// Connected chips are highlighted only while the cursor is visible and over a chip.
			// The search fills connectInfo_ from the cursor's array position and marks visited
			// chips with searchFindFlag, which is then cleared on every chip so a later search
			// starts fresh.
			if (cursorInvisibleCount_ < CURSOR_HIDE && cursorChip != null)
			{
				searchConnectChip(connectInfo_, cursorChip.connectID, arrayPos_.x, arrayPos_.y);

				for (int i = 0; i < mapData.Length; i++)
				{
					for (int j = 0; j < mapData[i].Length; j++)
					{
						mapData[i][j].searchFindFlag = false;
					}
				}

				// Flagged chips draw their connection overlay further down, where the flag is
				// cleared again.
				for (int i = 0; i < connectInfo_.Count; i++)
				{
					MapChip2 chip = (MapChip2)connectInfo_[i];
					chip.connectDrawFlag = true;
				}
			}


			// First pass: chips whose image is no taller than CHIP_SIZE_H are flat and are drawn
			// at once with angle -1, underneath every depth-sorted object.
			for (int k = 0; k < mapData.Length; k++)
			{
				for (int l = 0; l < mapData[k].Length; l++)
				{
					int z = MapChip2.drawInfo[mapData[k][l].chipType].h - MapChip2.CHIP_SIZE_H;

					if (z <= 0)
					{
						mapData[k][l].draw(g, -1);
					}
				}
			}

			// Second pass: taller chips are queued as type 1 with depth pos.y + 14. The id packs
			// row and column as k * rowWidth + l; with width 10, k=2 and l=3 give 23, which case 1
			// decodes back to row 2, column 3.
			for (int k = 0; k < mapData.Length; k++)
			{
				for (int l = 0; l < mapData[k].Length; l++)
				{
					int height = mapData[k][l].getChipHeight() - MapChip2.CHIP_SIZE_H;

					if (0 < height)
					{
						int z = mapData[k][l].pos.y + 14;
						int id = k * mapData[0].Length + l;

						insertGameObject(1, id, mapData[k][l].pos.x, MapChip2.CHIP_SIZE_W, z, height, false);
					}
				}
			}


			// Vehicles are queued as type 2. Those taller than 15 get two entries (top half with
			// ANGLE_TOP, lower part with ANGLE_DOWN) so other objects can sort between them.
			// Example: height 30, posy/4096 = 100, not moving down: the keys are 100+15+14 = 129
			// and 100+30-10+14 = 134.
			for (int i = 0; i < trains_.Count; i++)
			{
				Vehicle vehicle = (Vehicle)trains_[i];
				int y_ = 14;

				// A vehicle moving down adds a third of its height to both depth keys; for height
				// 30 the keys become 139 and 144.
				if (vehicle.moveAngle == AppData.ANGLE_DOWN)
				{
					y_ = y_ + vehicle.getObjHeight() / 3;
				}

				int width = vehicle.getObjWidth();

				if (15 < vehicle.getObjHeight())
				{
					insertGameObject(2, i, vehicle.posx / 4096, width, vehicle.posy / 4096 + vehicle.getObjHeight() / 2 + y_, AppData.ANGLE_TOP, false);
					insertGameObject(2, i, vehicle.posx / 4096, width, vehicle.posy / 4096 + vehicle.getObjHeight() - vehicle.getObjHeight() / 3 + y_, AppData.ANGLE_DOWN, false);
				}
				else
				{
					// A short vehicle gets a single entry with angle -1, at the depth of its lower
					// half.
					insertGameObject(2, i, vehicle.posx / 4096, width, vehicle.posy / 4096 + vehicle.getObjHeight() - vehicle.getObjHeight() / 2 + y_, -1, false);
				}
			}

			for (int i = 0; i < humans_.Count; i++)
			{
				Human human = (Human)humans_[i];
				// Humans are queued as type 0, with depth taken at their feet (top y + CHAR_H).
				insertGameObject(0, i, human.pos_.x / 4096, Human.CHAR_W, human.pos_.y / 4096 + Human.CHAR_H, -1, false);
			}

			// Workers from every chip are gathered into drawWorker_ so queue entries can refer to
			// them by index. The list stays filled until the harvest icons are drawn.
			for (int k = 0; k < mapData.Length; k++)
			{
				for (int l = 0; l < mapData[k].Length; l++)
				{
					if (mapData[k][l].workers != null)
					{
						for (int m = 0; m < mapData[k][l].workers.Count; m++)
						{
							Worker worker = (Worker)mapData[k][l].workers[m];
							drawWorker_.Add(worker);
						}
					}
				}
			}

			for (int k = 0; k < drawWorker_.Count; k++)
			{
				Worker worker = (Worker)drawWorker_[k];
				insertGameObject(3, k, worker.worker.drawInfo.x / 4096, Human.CHAR_W, worker.worker.drawInfo.y / 4096 + Human.CHAR_H, -1, false);
			}

			// Zsort orders the queued entries; each entry holds type, id and angle at the GOBJP_*
			// indices.
			Zsort();

			for (int i = 0; i < ZSrotList.Length; i++)
			{
				int[] entry = ZSrotList[i];

				int id = entry[GOBJP_ID];
				int type = entry[GOBJP_TYPE];
				int angle = entry[GOBJP_ANGLE];


				// Type 0 is a human, 1 a tall chip, 2 a vehicle half chosen by angle, and 3 a
				// gathered worker.
				switch (type)
				{
					case 0:

						{
							Human human = (Human)humans_[id];
							human.draw(g);
							break;
						}

					case 1:
						{
							int ycnt = id / mapData[0].Length;
							int xcnt = id - ycnt * mapData[0].Length;

							// Only the ANGLE_TOP part of a tall chip is drawn here; its ANGLE_DOWN
							// part is already in the off-screen map layer.
							mapData[ycnt][xcnt].draw(g, AppData.ANGLE_TOP);
							break;
						}
					case 2:
						Vehicle vehicle = (Vehicle)trains_[id];
						vehicle.draw(g, angle);
						break;
					case 3:
						Worker worker = (Worker)drawWorker_[id];
						worker.draw(g);
						break;

				}
			}

			// Objects in workers_ are drawn after the sorted scene and are not depth-sorted.
			for (int i = 0; i < workers_.Count; i++)
			{
				ObjectBase workerObj = (ObjectBase)workers_[i];
				workerObj.drawWoker(g);
			}

			// The time-of-day fill is drawn at the view ratio alone, without the map zoom, and the
			// zoom is then restored.
			int oldScale2 = g.getScale();
			g.scale(view_.getScaleRatio());

			fillTimeZoneColor(g);

			g.scale(oldScale2);


			// Harvest icons are drawn after the fill, so they sit on top of the tint.
			for (int i = 0; i < ZSrotList.Length; i++)
			{
				int[] entry = ZSrotList[i];

				if (entry[GOBJP_TYPE] == 3)
				{
					Worker w = (Worker)drawWorker_[entry[GOBJP_ID]];
					w.drawHarvestIcon(g);
				}
			}


			// The queue must be empty before the next frame's insertGameObject calls, and
			// drawWorker_ is rebuilt every frame.
			ZSrotListClear();
			drawWorker_.Clear();

			// Connection overlays are drawn and their flags reset; connectInfo_ is then emptied so
			// the next search starts from an empty list.
			for (int i = 0; i < connectInfo_.Count; i++)
			{
				MapChip2 chip = (MapChip2)connectInfo_[i];
				chip.connectDraw(g);
				chip.connectDrawFlag = false;
			}

			connectInfo_.Clear();
			initSearchFlag();

			for (int k = 0; k < mapData.Length; k++)
			{
				for (int l = 0; l < mapData[k].Length; l++)
				{
					// The balloon bobs using balloonPosTable_ indexed by count/2 wrapped to the
					// table length, so each offset holds for two counts. The new-fish balloon
					// (source y 60) takes precedence over the card balloon (source y 40).
					if (0 < mapData[k][l].newFishBalloonCount)
					{
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_BALLOON)
							, mapData[k][l].pos.x + 15
							, mapData[k][l].pos.y - 2 + balloonPosTable_[(mapData[k][l].newFishBalloonCount / 2) % balloonPosTable_.Length]
						, 0, 60
						, 50
						, 20
						);
					}

					if (mapData[k][l].newFishBalloonCount <= 0 && 0 < mapData[k][l].cardBalloonCount)
					{
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_BALLOON)
							, mapData[k][l].pos.x + 15
							, mapData[k][l].pos.y - 2 + balloonPosTable_[(mapData[k][l].cardBalloonCount / 2) % balloonPosTable_.Length]
						, 0, 40
						, 50
						, 20
						);
					}

					// The present icon bobs on the shared ballonCount_ rather than a per-chip
					// count.
					if (mapData[k][l].presentFlag == AppData.YES)
					{
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON)
							, mapData[k][l].pos.x + 32
							, mapData[k][l].pos.y + 5 + balloonPosTable_[(ballonCount_ / 2) % balloonPosTable_.Length]
						, 48, 64
						, 16
						, 16
						);
					}

					mapData[k][l].drawChangeEffect(g);
				}
			}


			// Move icons are still drawn in camera space, before the camera is switched off.
			for (int i = 0; i < moveIcon.Count; i++)
			{
				ObjectBase obj = (ObjectBase)moveIcon[i];
				obj.drawIcon(g);
			}

			// With the camera off and the scale restored, the clip is set again so the bottom
			// window is drawn in screen coordinates inside the map area; only the first
			// moveBalloon_ entry is shown.
			MyCanvas.unuseCamera();
			MyCanvas.setDefDrawArea(g);

			g.scale(oldScale);

			MyCanvas.setDrawArea(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);

			if (0 < moveBalloon_.Count)
			{
				ObjectBase obj = (ObjectBase)moveBalloon_[0];
				obj.drawBottomWindow(g, MAP_VIEW_AREA_Y + MAP_VIEW_AREA_H);
			}

			MyCanvas.setDefDrawArea(g);
		}

		/// <summary>
		/// Buckets a count by thresholds 2, 5 and 10 into 0 to 3; for example 1 gives 0, 7 gives 2
		/// and 10 gives 3.
		/// </summary>
		private int colWorkIconNum(int num)
		{
			int color = 0;

			if (2 <= num)
			{
				color = 1;
			}

			if (5 <= num)
			{
				color = 2;
			}

			if (10 <= num)
			{
				color = 3;
			}

			return color;
		}

		/// <summary>
		/// Buckets a count by thresholds 30, 50 and 80 into 0 to 3; for example 60 gives 2.
		/// </summary>
		private int colCardIconNum(int num)
		{
			int color = 0;

			if (30 <= num)
			{
				color = 1;
			}

			if (50 <= num)
			{
				color = 2;
			}

			if (80 <= num)
			{
				color = 3;
			}

			return color;
		}

		/// <summary>
		/// Spawns at most one vehicle of the given type. th becomes 1 if any chip has chip type 25
		/// (car) or 27 (train), and only car entries whose openTerm is at most th can be chosen.
		/// </summary>
		private void startingVehicleCheck(int type)
		{
			int th = 0;
			int t;

			if (type == Vehicle.TYPE_CAR)
			{
				t = 25;
			}
			else if (type == Vehicle.TYPE_TRAIN)
			{
				t = 27;
			}
			else
			{
				t = -1;
			}

			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					if (mapData[i][j].chipType == t)
					{
						th = 1;
					}
				}
			}

			// vehicleMana_ is recounted from scratch: the number of existing vehicles of this type
			// for each Lv_.
			for (int i = 0; i < vehicleMana_.Length; i++)
			{
				vehicleMana_[i] = 0;
			}

			for (int i = 0; i < trains_.Count; i++)
			{
				Vehicle vehicle = (Vehicle)trains_[i];

				if (vehicle.type == type)
					++vehicleMana_[vehicle.Lv_];
			}

			var carSelect = new int[ap_.carList.Length];

			for (int i = 0; i < carSelect.Length; i++)
			{
				carSelect[i] = -1;
			}


			// carSelect[i] holds i when entry i matches the type, is open for th and is below its
			// enterMaxMum; otherwise it holds -1.
			for (int i = 0; i < ap_.carList.Length; i++)
			{
				if (ap_.carList[i].vehicleType == type && ap_.carList[i].openTerm <= th && vehicleMana_[i] < ap_.carList[i].enterMaxMum)
				{
					carSelect[i] = i;
				}
			}

			int selectNum;
			int selectCount = 0;

			for (int i = 0; i < carSelect.Length; i++)
			{
				if (carSelect[i] != -1)
				{
					selectCount++;
				}
			}

			selectNum = selectCount;

			// Nothing is spawned when no car entry qualifies.
			if (selectNum != 0)
			{
				// Destinations are the tourList entries plus one built entry for each
				// UNLOCK_STATE_OFF info-office chip that has offices set. A built entry's price is
				// the sum of its offices' prices, and its ERR_NUM id marks it as not being a tour.
				var destList = new List<object>();

				for (int i = 0; i < tourList.Count; i++)
				{
					var tour = (int[])tourList[i];
					destList.Add(tour);
				}

				for (int i = 0; i < mapData.Length; i++)
				{
					for (int j = 0; j < mapData[i].Length; j++)
					{
						if (mapData[i][j].unLockState == MapChip2.UNLOCK_STATE_OFF)
						{
							if (mapData[i][j].defType == MapChip2.DEF_TYPE_INFO_OFFICE)
							{
								if (0 < mapData[i][j].setInfoOffice.Count)
								{
									int price = 0;
									for (int k = 0; k < mapData[i][j].setInfoOffice.Count; k++)
									{
										var office = (int[])mapData[i][j].setInfoOffice[k];

										int officeNo = office[0];
										price = price + ap_.officeList[officeNo].price;
									}
									var info = new int[TOUR_INFO_ALL_NUM];
									info[TOUR_INFO_ID] = AppData.ERR_NUM;
									info[TOUR_INFO_POS_X] = j;
									info[TOUR_INFO_POS_Y] = i;
									info[TOUR_INFO_PRICE] = price;
									info[TOUR_PANEL_ID] = MapChip2.DEF_TYPE_INFO_OFFICE;
									info[TOUR_OPEN_TIME] = AppData.ERR_NUM;
									info[TOUR_INFO_GUEST] = 0;

									destList.Add(info);
								}
							}
						}
					}
				}

				// popularTotal adds defPramaPopular + 1 for each tour or info-office destination;
				// chips with popularity 0, 2 and 5 give 10.
				if (0 < destList.Count)
				{
					int popularTotal = 0;

					for (int i = 0; i < destList.Count; i++)
					{
						var tourInfo = (int[])destList[i];

						if (tourInfo[TOUR_INFO_ID] != AppData.ERR_NUM || tourInfo[TOUR_PANEL_ID] == MapChip2.DEF_TYPE_INFO_OFFICE)
						{
							MapChip2 chip = getMapChip(tourInfo[TOUR_INFO_POS_X], tourInfo[TOUR_INFO_POS_Y]);
							popularTotal = popularTotal + (chip.defPramaPopular + 1);
						}
					}

					// Random indices are drawn until one hits a qualifying entry, which exists
					// because selectNum is non-zero; the loop ends after the spawn.
					while (true)
					{
						int carIndex = gc_.getRandInt(carSelect.Length);

						if (carSelect[carIndex] != -1)
						{
							// humanIndex picks from the car's useHuman list, and the same index
							// selects the funList_ row and the cameGuest matches.
							int humanIndex = gc_.getRandInt(ap_.carList[carSelect[carIndex]].useHuman.Length);

							int expBonus = 0;
							int satisfyBonus = 0;

							// Each cameGuest row is [guest, kind, amount]: kind 0 adds to expBonus
							// and kind 1 to satisfyBonus. Bonuses come from tour destinations here
							// and from info-office offices below.
							for (int i = 0; i < destList.Count; i++)
							{
								var dest = (int[])destList[i];

								if (dest[TOUR_INFO_ID] != AppData.ERR_NUM)
								{
									for (int j = 0; j < ap_.tourList[dest[TOUR_INFO_ID]].cameGuest.Length; j++)
									{
										if (ap_.tourList[dest[TOUR_INFO_ID]].cameGuest[j][0] == humanIndex)
										{
											if (ap_.tourList[dest[TOUR_INFO_ID]].cameGuest[j][1] == 0)
											{
												expBonus = expBonus + ap_.tourList[dest[TOUR_INFO_ID]].cameGuest[j][2];
											}

											if (ap_.tourList[dest[TOUR_INFO_ID]].cameGuest[j][1] == 1)
											{
												satisfyBonus = satisfyBonus + ap_.tourList[dest[TOUR_INFO_ID]].cameGuest[j][2];
											}
										}
									}
								}
							}

							for (int i = 0; i < mapData.Length; i++)
							{
								for (int j = 0; j < mapData[i].Length; j++)
								{
									MapChip2 mapChip2 = mapData[i][j];

									if (mapChip2.unLockState == MapChip2.UNLOCK_STATE_OFF)
									{
										if (mapChip2.defType == MapChip2.DEF_TYPE_INFO_OFFICE)
										{
											if (0 < mapChip2.setInfoOffice.Count)
											{
												for (int k = 0; k < mapChip2.setInfoOffice.Count; k++)
												{
													var office = (int[])mapChip2.setInfoOffice[k];

													for (int l = 0; l < ap_.officeList[office[0]].cameGuest.Length; l++)
													{
														if (ap_.officeList[office[0]].cameGuest[l][0] == humanIndex)
														{
															if (ap_.officeList[office[0]].cameGuest[l][1] == 0)
															{
																expBonus = expBonus + ap_.officeList[office[0]].cameGuest[l][2];
															}

															if (ap_.officeList[office[0]].cameGuest[l][1] == 1)
															{
																satisfyBonus = satisfyBonus + ap_.officeList[office[0]].cameGuest[l][2];
															}
														} 
													} 
												} 
											} 
										} 
									} 
								} 
							}

							// funValue is the integer average of the two boosted fun values, for
							// example (40+10 + 60+0)/2 = 55.
							int funValue = (funList_[humanIndex][0] + expBonus) + (funList_[humanIndex][1] + satisfyBonus);

							funValue /= 2;

							int extraNum = 0;

							// One extra passenger is added for each threshold reached, then one
							// more for each full 200 above 200. For 650: five thresholds, 450/200
							// = 2, giving 7 extra.
							int[] kakudai_base = { 30, 80, 120, 160, 200 };
							for (int ii = 0; ii < kakudai_base.Length; ii++)
							{
								if (kakudai_base[ii] <= funValue)
								{
									extraNum++;
								}
							}

							if (0 < funValue - 200)
							{
								funValue -= 200;
								extraNum += funValue / 200;
							}

							// An active parade adds 2 passengers for type 0 and 1 for type 1.
							if (paradeList != null)
							{
								if (paradeList.type == 0)
									extraNum = extraNum + 2;

								if (paradeList.type == 1)
									extraNum = extraNum + 1;
							}

							// Each passenger row holds five ints: human id, 2, destination x,
							// destination y and price.
							var passengers = new int[ap_.carList[carSelect[carIndex]].humanMaxNum + extraNum][];

							for (int ii = 0; ii < passengers.Length; ii++)
							{
								passengers[ii] = new int[5];
							}


							// Each passenger draws a random destination and accepts it when
							// getRandInt(100) is at most popular*100/popularTotal, retrying
							// otherwise. With popularity 5 and a total of 10 the bound is 50.
							// funValue is reused here as that bound.
							for (int ii = 0; ii < passengers.Length; ii++)
							{
								while (true)
								{
									var target = (int[])destList[gc_.getRandInt(destList.Count)];
									MapChip2 targetChip = getMapChip(target[TOUR_INFO_POS_X], target[TOUR_INFO_POS_Y]);

									funValue = targetChip.defPramaPopular * 100 / popularTotal;

									if (gc_.getRandInt(100) <= funValue)
									{
										passengers[ii][0] = ap_.carList[carSelect[carIndex]].useHuman[humanIndex];
										passengers[ii][1] = 2;
										passengers[ii][2] = target[TOUR_INFO_POS_X];
										passengers[ii][3] = target[TOUR_INFO_POS_Y];
										passengers[ii][4] = target[TOUR_INFO_PRICE];

										break;
									}
								}
							}

							// The new vehicle starts at vehicleCreatePos for its type, facing
							// ANGLE_TOP.
							Vector2D createPos = vehicleCreatePos(type, AppData.ANGLE_TOP);

							trains_.Add(new Vehicle(type, carSelect[carIndex], passengers, AppData.ANGLE_TOP, createPos.x, createPos.y));
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes state in the exact order load reads it. The map, humans and trains are taken
		/// through ap_.fieldMapMana; the other fields come from this instance.
		/// </summary>
		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, ap_.fieldMapMana.mapData.Length);
			// Only row 0's width is written, and load gives every row that width.
			MyConnection.writeIntToSp(output, ap_.fieldMapMana.mapData[0].Length);

			for (int i = 0; i < ap_.fieldMapMana.mapData.Length; i++)
			{
				for (int j = 0; j < ap_.fieldMapMana.mapData[i].Length; j++)
				{
					ap_.fieldMapMana.mapData[i][j].save(output);
				}
			}

			MyConnection.writeIntToSp(output, ap_.fieldMapMana.humans_.Count);

			for (int i = 0; i < ap_.fieldMapMana.humans_.Count; i++)
			{
				Human human = (Human)ap_.fieldMapMana.humans_[i];
				human.save(output);
			}

			MyConnection.writeIntToSp(output, ap_.fieldMapMana.trains_.Count);

			for (int i = 0; i < ap_.fieldMapMana.trains_.Count; i++)
			{
				Vehicle vehicle = (Vehicle)ap_.fieldMapMana.trains_[i];
				vehicle.save(output);
			}

			MyConnection.writeIntToSp(output, arrayPos_.x);
			MyConnection.writeIntToSp(output, arrayPos_.y);

			MyConnection.writeIntToSp(output, panleCamera_.x);
			MyConnection.writeIntToSp(output, panleCamera_.y);
			MyConnection.writeIntToSp(output, panelCameraPos_.x);
			MyConnection.writeIntToSp(output, panelCameraPos_.y);
			MyConnection.writeIntToSp(output, curCamera_.x);
			MyConnection.writeIntToSp(output, curCamera_.y);
			MyConnection.writeIntToSp(output, curCameraPos_.x);
			MyConnection.writeIntToSp(output, curCameraPos_.y);
			MyConnection.writeIntToSp(output, curDrawPos_.x);
			MyConnection.writeIntToSp(output, curDrawPos_.y);

			MyConnection.writeIntToSp(output, funList_.Length);

			for (int i = 0; i < funList_.Length; i++)
			{
				MyConnection.writeIntArrayToSp(output, funList_[i]);
			}

			MyConnection.writeIntToSp(output, funExpList.Length);

			for (int i = 0; i < funExpList.Length; i++)
			{
				MyConnection.writeIntArrayToSp(output, funExpList[i]);
			}

			MyConnection.writeIntArrayToSp(output, mapNowParam_);
			MyConnection.writeIntArrayToSp(output, mapMaxParam_);

			MyConnection.writeIntToSp(output, this.carNowCount_);
			MyConnection.writeIntToSp(output, this.carNextCount_);
			MyConnection.writeIntToSp(output, this.trainNowCount_);
			MyConnection.writeIntToSp(output, this.trainNextCount_);
			MyConnection.writeIntArrayToSp(output, this.vehicleMana_);

			MyConnection.writeIntToSp(output, tourList.Count);

			for (int i = 0; i < tourList.Count; i++)
			{
				var data = (int[])tourList[i];
				MyConnection.writeIntArrayToSp(output, data);
			}

			// A YES/NO marker tells load whether parade data follows.
			if (this.paradeList != null)
			{
				MyConnection.writeIntToSp(output, AppData.YES);
				this.paradeList.save(output);
			}
			else
			{
				MyConnection.writeIntToSp(output, AppData.NO);
			}

			MyConnection.writeIntToSp(output, oldYear_);
			MyConnection.writeIntToSp(output, oldMonth_);
			MyConnection.writeIntToSp(output, oldWeek_);

			MyConnection.writeIntArrayToSp(output, eventParadeList);


			// The cursor goes into the shared save ints rather than the stream.
			apdat_.save_.ints[AppData.SAVEI_CURSOR_X] = cursorX_;
			apdat_.save_.ints[AppData.SAVEI_CURSOR_Y] = cursorY_;
		}

		/// <summary>
		/// Builds a fresh manager from the map resource's map.txt and unlockdat.txt through init,
		/// then overwrites its state from the stream in save order. mapPack is closed in finally
		/// even if init throws.
		/// </summary>
		public static FieldMapManager load(DataInputStream input)
		{
			FieldMapManager mapMana = null;
			JarInflater mapPack = null;

			try
			{
				mapPack = new JarInflater(RecordStore.readRecord(AppData.RS_RESOURCE, AppData.RSRES_MAP));
				string[] fieldMapList = StringUtil.loadStringArray(mapPack, "map.txt", true);
				string[] unlockData = StringUtil.loadStringArray(mapPack, "unlockdat.txt", true);
				mapMana = new FieldMapManager();
				mapMana.init(fieldMapList, unlockData);
			}
			catch (Exception ex) { throw ex; }
			finally
			{
				if (mapPack != null)
				{
					mapPack.close();
					mapPack = null;
				}
			}

			int rowNum = MyConnection.readIntFromSp(input);
			int colNum = MyConnection.readIntFromSp(input);

			mapMana.mapData = new MapChip2[rowNum][];

			for (int i = 0; i < mapMana.mapData.Length; i++)
			{
				mapMana.mapData[i] = new MapChip2[colNum];
			}

			for (int i = 0; i < mapMana.mapData.Length; i++)
			{
				for (int j = 0; j < mapMana.mapData[i].Length; j++)
				{
					// MapChip2.load receives the column first, then the row.
					mapMana.mapData[i][j] = MapChip2.load(input, j, i);
				}
			}

			int humanNum = MyConnection.readIntFromSp(input);

			mapMana.humans_ = new List<object>();

			for (int i = 0; i < humanNum; i++)
			{
				mapMana.humans_.Add(Human.load(input));
			}

			int trainNum = MyConnection.readIntFromSp(input);

			mapMana.trains_ = new List<object>();

			for (int i = 0; i < trainNum; i++)
			{
				mapMana.trains_.Add(Vehicle.load(input));
			}

			mapMana.arrayPos_ = new Vector2D();
			mapMana.arrayPos_.x = MyConnection.readIntFromSp(input);
			mapMana.arrayPos_.y = MyConnection.readIntFromSp(input);

			mapMana.panleCamera_ = new Vector2D();
			mapMana.panleCamera_.x = MyConnection.readIntFromSp(input);
			mapMana.panleCamera_.y = MyConnection.readIntFromSp(input);
			mapMana.panelCameraPos_ = new Vector2D();
			mapMana.panelCameraPos_.x = MyConnection.readIntFromSp(input);
			mapMana.panelCameraPos_.y = MyConnection.readIntFromSp(input);
			mapMana.curCamera_ = new Vector2D();
			mapMana.curCamera_.x = MyConnection.readIntFromSp(input);
			mapMana.curCamera_.y = MyConnection.readIntFromSp(input);
			mapMana.curCameraPos_ = new Vector2D();
			mapMana.curCameraPos_.x = MyConnection.readIntFromSp(input);
			mapMana.curCameraPos_.y = MyConnection.readIntFromSp(input);
			mapMana.curDrawPos_ = new Vector2D();
			mapMana.curDrawPos_.x = MyConnection.readIntFromSp(input);
			mapMana.curDrawPos_.y = MyConnection.readIntFromSp(input);

			int funNum = MyConnection.readIntFromSp(input);
			mapMana.funList_ = new int[funNum][];

			for (int i = 0; i < mapMana.funList_.Length; i++)
			{
				mapMana.funList_[i] = MyConnection.readIntArrayFromSp(input);
			}

			mapMana.funExpList = new int[MyConnection.readIntFromSp(input)][];

			for (int i = 0; i < mapMana.funExpList.Length; i++)
			{
				mapMana.funExpList[i] = MyConnection.readIntArrayFromSp(input);
			}

			mapMana.mapNowParam_ = MyConnection.readIntArrayFromSp(input);
			mapMana.mapMaxParam_ = MyConnection.readIntArrayFromSp(input);

			mapMana.carNowCount_ = MyConnection.readIntFromSp(input);
			mapMana.carNextCount_ = MyConnection.readIntFromSp(input);

			mapMana.trainNowCount_ = MyConnection.readIntFromSp(input);
			mapMana.trainNextCount_ = MyConnection.readIntFromSp(input);

			mapMana.vehicleMana_ = MyConnection.readIntArrayFromSp(input);

			mapMana.tourList = new List<object>();
			int tourNum = MyConnection.readIntFromSp(input);

			for (int i = 0; i < tourNum; i++)
			{
				var tour = MyConnection.readIntArrayFromSp(input);
				mapMana.tourList.Add(tour);
			}

			int paradeFlag = MyConnection.readIntFromSp(input);

			// Parade data is read only when the marker is YES.
			if (paradeFlag == AppData.YES)
			{
				mapMana.paradeList = ParadeList.load(input);
			}

			mapMana.oldYear_ = MyConnection.readIntFromSp(input);
			mapMana.oldMonth_ = MyConnection.readIntFromSp(input);
			mapMana.oldWeek_ = MyConnection.readIntFromSp(input);

			mapMana.eventParadeList = MyConnection.readIntArrayFromSp(input);

			// Clears the depth queue so the first draw starts empty.
			mapMana.ZSrotListClear();

			return mapMana;
		}

		/// <summary>
		/// The tint colour cycles every four days; day 6 gives zone 2. The colour is reset to
		/// opaque white afterwards.
		/// </summary>
		private void fillTimeZoneColor(Graphics g)
		{
			int day = ap_.player.stateList[Player.STATE_DAY];
			int zone = day % 4;
			g.setColor(TIME_ZONE_COLORS[zone]);
			g.fillRect(VIEW_X, VIEW_Y, VIEW_W, view_.getGameHeight() - view_.getSideSoftHeight() - 15 - 18 - VIEW_Y);
			g.setColor(255, 255, 255, 255);
		}

		private void updataOffScreen(Graphics g, bool flash)
		{
			updateOffscreenMap(g, flash);
			updateOffscreenTopBar(g, flash);
			updateOffscreenBottomBar(g, flash);
			updateOffscreenFunListBar(g, flash);
		}

		/// <summary>
		/// Redraws the base map only when the camera's whole-pixel position (panleCamera_/4096) has
		/// changed, flash is set or updateOffscreenMapFlag is raised. Otherwise it only sets the
		/// clip on the front graphics.
		/// </summary>
		private void updateOffscreenMap(Graphics front, bool flash)
		{
			int dx = this.oldCameraPos_.x - this.panleCamera_.x / 4096;
			int dy = this.oldCameraPos_.y - this.panleCamera_.y / 4096;

			if (dx != 0 || dy != 0 || flash || updateOffscreenMapFlag)
			{
				this.oldCameraPos_.x = this.panleCamera_.x / 4096;
				this.oldCameraPos_.y = this.panleCamera_.y / 4096;
				this.updateOffscreenMapFlag = false;
				var gc = AppData.offScreenGra;
				gc = this.gc_.getGraphics();

				// Because && binds tighter than ||, the three card sub-step checks apply only in
				// PRO_USE_CARD_MODE. In either mode, the camera drag region is added only when no
				// subEvent is pending.
				if (proExeNum_ == PRO_MAP_SELECT || proExeNum_ == PRO_USE_CARD_MODE && useCardExeNum_ != USE_CARD_NEAR_PANEL && useCardExeNum_ != USE_CARD_CARD_DROP && useCardExeNum_ != USE_CARD_EFFECT_BALLOON)
				{
					if (ap_.subEvent.Count == 0)
					{
						// When checkFirstTouch reports true, the camera region grows to a
						// 2000-pixel box with top priority and no screen limit; otherwise it
						// covers only the view rectangle.
						if (view_.checkFirstTouch(GameView.ID_CAMERA))
						{
							GameView.addTouch(gc, GameView.ID_CAMERA, -1000, -1000, 2000, 2000, 0, TouchOption.drag(1, 1).flag(TouchOption.FLAG_CANCEL_SCREEN_LIMIT | TouchOption.FLAG_TOP_PRIORITY));
						}
						else
						{
							GameView.addTouch(gc, GameView.ID_CAMERA, VIEW_X, VIEW_Y, VIEW_W, MAP_VIEW_AREA_H, 0, TouchOption.drag(1, 1));
						}
					}
				}

				if (proExeNum_ == PRO_MAP_SELECT && ap_.subEvent.Count == 0)
				{
					// In map select, touch id 4 over the strip above the map is mapped to
					// KEYID_SOFT2.
					GameView.addTouch(gc, 4, VIEW_X, -200, VIEW_W, 200 + VIEW_Y + 10, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_CANCEL_SCREEN_LIMIT));
				}

				gc_.setClip(gc, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);
				MyCanvas.unuseCamera();
				// The background image is drawn with the camera off, so it stays fixed on screen;
				// image 52 is used in week 4 and 50 otherwise.
				gc_.drawImage(gc, ap_.getMapImg(ap_.player.getWeek() == 4 ? 52 : 50), 0, 0);
				MyCanvas.setCamera(new Vector2D(this.camX_ * 4096, this.camY_ * 4096));
				MyCanvas.useCamera();
				int oldScale = gc.getScale();
				gc.scale(this.scale_ * this.view_.getScaleRatio() / 100, false);

				// Every chip is drawn here with ANGLE_DOWN; tall chips get their ANGLE_TOP part in
				// drawPanelMap.
				for (int i = 0; i < this.mapData.Length; i++)
				{
					for (int j = 0; j < this.mapData[i].Length; j++)
					{
						this.mapData[i][j].draw(gc, AppData.ANGLE_DOWN);
					}
				}

				gc.scale(oldScale);
				MyCanvas.unuseCamera();
				// The default draw area is restored on both graphics before drawPanelMap sets its
				// own.
				MyCanvas.setDefDrawArea(gc);
				MyCanvas.setDefDrawArea(front);
			}
			else
			{
				gc_.setClip(front, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);
				MyCanvas.setDefDrawArea(front);
			}
		}
	}
}
