/*
 * Drives one field worker through a per-frame state machine. process walks it to the bottom anchor
 * of its cell (from Human.colAnchorPos), steps it into a neighbouring non-road cell inside the 3×3
 * block around its creation cell, then chooses to pause, idle or harvest there. A harvest credits
 * the player's work or food totals, or reserves a present for the cell. Positions are fixed-point
 * values scaled by 4096, and the current cell is recovered from the foot point each frame. draw
 * and drawHarvestIcon render this state, and save and load write and read the same field sequence
 * so a worker can resume mid-walk.
 */
using System;
using appli.objectBase;
using appli.resource;
using appli.script;
using mySystem.io;
using mySystem.lib.counter;
using mySystem.lib.geom;
using mySystem.ui;

namespace appli.obj
{
	public class Worker
	{
		MyCanvas gc_ = MyCanvas.getInstance();
		AppData ap_ = AppData.getInstance();

		public ObjectBase worker;
		public Vector2D createPos;

		/// <summary>
		/// The foot point used to find a cell lies CHAR_W/2 right of and CHAR_H below the drawn
		/// position, so every walk target is shifted by these amounts to put the feet on it.
		/// </summary>
		public static readonly int CHAR_W = 14;//キャラの大きさ
		public static readonly int CHAR_H = 21;

		/// <summary>
		/// Pixel step per frame on x; y moves by maxSpeed / 2, which with integer division is 1,
		/// giving the 2:1 slope of the isometric grid.
		/// </summary>
		private readonly int maxSpeed = 2;
		
		/// <summary>
		/// Index into the four-entry direction table in SCR_LEFT_TURN; it only advances when a
		/// direction fails, so the worker keeps trying its last successful direction first.
		/// </summary>
		private int oldAngle_;//方角0,右1.上2.左3.下
		/// <summary>
		/// Fixed-point step per frame, chosen in SCR_LEFT_TURN and applied unchanged through
		/// SCR_MOVE; null before the first move or after loading a record that stored none.
		/// </summary>
		private Vector2D moveSpeed_;//移動スピード
		/// <summary>
		/// Cell being walked to or worked on; SCR_GO_CENTER and the harvest icon both read it, so
		/// it must be set before those states run.
		/// </summary>
		private Vector2D nextPos_;//目標とするセルの座標
		/// <summary>
		/// ERR_NUM means nothing is held; SCR_HARVEST only picks a new gain while it is ERR_NUM,
		/// and sets it back once an animation cycle uses up a harvest entry.
		/// </summary>
		private int getHarvestNum_;//取得した収穫数
		private int getHarvestType_;//取得した収穫タイプ
		private ObjectBase harvestIcon;//収穫表示用アイコン
		private int littleStopCount_;//小休止カウント
		/// <summary>
		/// ERR_NUM until SCR_STOP rolls it, then YES or NO until that stop ends.
		/// </summary>
		private int littleStopFlag_;//小休止するかどうか
		/// <summary>
		/// Chip type of the target cell, recorded when the move was chosen; if the cell at nextPos_
		/// later reports another type while the worker stands on it, process adopts the new type
		/// and restarts from SCR_GO_BOTTOM.
		/// </summary>
		private int lockPanelID_;//行動を起こしたあとはこのタイプのパネル以外は入らない
		/// <summary>
		/// Copied to the cell's presentFlag only when all of its harvest entries are used up.
		/// </summary>
		private int presentReserve_ = AppData.NO;//収穫表示する時にプレゼントフラグが新たに立ってるかどうか

		/// <summary>
		/// One of the SCR_ constants below; each call of process runs exactly one state branch.
		/// </summary>
		private int scrNum_ = SCR_GO_BOTTOM;
		/// <summary>
		/// Advanced only while the player's harvest-up timer is positive; draw multiplies its pass
		/// count by 26 to pick the flame frame.
		/// </summary>
		private Counter flameCount_ = new Counter(2);//フレームカウンタ

		//状態数値
		private static readonly int LITTLE_STOP_MAX = 20;//小休止の時間

		private static readonly int SCR_GO_BOTTOM = 0;//ゲートからロボの足元まで
		private static readonly int SCR_LEFT_TURN = 1;//次のパネルへの進路決め
		private static readonly int SCR_MOVE = 2;//移動
		private static readonly int SCR_STOP = 3;//止まって悩む
		private static readonly int SCR_LITTLE_STOP = 4;//小休止
		private static readonly int SCR_GO_CENTER = 5;//中心に帰る
		private static readonly int SCR_HARVEST = 6;//作業

		/// <summary>
		/// Cell under the worker's feet, refilled in place by AppData.getCellLocation; index 0 is
		/// the column and 1 the row, matching the mapData[y][x] lookups.
		/// </summary>
		private int[] apos;

		/// <summary>
		/// Advances the worker by one frame: foot point to cell, the lock check, the branch for
		/// scrNum_, then the floating harvest icon and the flame counter.
		/// </summary>
		public void process(FieldMapManager mapMana)
		{
			//セル位置取得用変数
			int tX = worker.drawInfo.x / 4096 + CHAR_W / 2;
			int tY = worker.drawInfo.y / 4096 + CHAR_H;

			apos = AppData.getCellLocation(tX, tY, apos);

			//レベルが足りてないでロック中かどうか
			if (nextPos_ != null && lockPanelID_ != AppData.ERR_NUM && nextPos_.x == apos[0] && nextPos_.y == apos[1])
			{
				if (lockPanelID_ != mapMana.mapData[nextPos_.y][nextPos_.x].chipType)
				{
					lockPanelID_ = mapMana.mapData[nextPos_.y][nextPos_.x].chipType;
					scrNum_ = SCR_GO_BOTTOM;
				}
			}
			if (scrNum_ == SCR_GO_BOTTOM)
			{
				Human.colAnchorPos(apos[0], apos[1]);

				// Target is the cell's bottom anchor from Human.work_, shifted so the feet land on
				// it, in fixed-point units.
				int dx = (Human.work_[AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
				int dy = (Human.work_[AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
				int mx = (dx - worker.drawInfo.x) / 4096;
				int my = (dy - worker.drawInfo.y) / 4096;

				// mv is an integer pixel distance; the step branch needs it above maxSpeed, so the
				// divisions below never divide by zero.
				int mv = MyCanvas.sqrt(mx * mx + my * my);
				if (maxSpeed < mv)//直線距離が移動スピードより大きい場合
				{
					worker.playAnime(AppData.workerAnime);
					int ax = maxSpeed * 4096;
					int ay = (maxSpeed / 2) * 4096;
					// Scales the step by direction in whole percent: for mx = 30, my = 40, mv = 50
					// the ratios are 60 and 80, giving ax = 8192 * 60 / 100 = 4915 and ay = 4096 *
					// 80 / 100 = 3276.
					ax = ax * (mx * 100 / mv) / 100;
					ay = ay * (my * 100 / mv) / 100;
					worker.drawInfo.x += ax;
					worker.drawInfo.y += ay;
					// A purely vertical step (ax == 0) faces left.
					if (0 < ax)
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_RIGHT_MOVE;
					}
					else
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
					}
				}
				else
				{
					//目的位置に到着
					worker.drawInfo.x = dx;
					worker.drawInfo.y = dy;
					scrNum_ = SCR_LEFT_TURN;
				}
			}
			else if (scrNum_ == SCR_LEFT_TURN)
			{
				// Offsets tried in turn from oldAngle_: 0 is +1 row, 1 is -1 column, 2 is -1 row,
				// 3 is +1 column.
				int[][] tA = { new int[] { 0, 1 }, new int[] { -1, 0 }, new int[] { 0, -1 }, new int[] { 1, 0 } };
				//左90度方向チェック
				nextPos_ = null;
				// A loaded or stale index outside 0..3 restarts the scan at 0.
				if (tA.Length - 1 < oldAngle_) { oldAngle_ = 0; }
				// Each failure advances oldAngle_ with wrap-around, so after four failures it is
				// back at its start, nextPos_ stays null and the same state retries next frame.
				for (int tTry = 0; tTry < tA.Length; tTry++)
				{
					int[] tP1 = new int[] { apos[0] + tA[oldAngle_][0], apos[1] + tA[oldAngle_][1] };

					// Only cells within the 3×3 block centred on createPos are allowed.
					int gX = Math.Abs(tP1[0] - createPos.x);
					int gY = Math.Abs(tP1[1] - createPos.y);

					//移動可能かどうか
					if (Math.Abs(gX) <= 1 && Math.Abs(gY) <= 1)
					{
						if (0 <= tP1[1] && tP1[1] < mapMana.mapData.Length)
						{
							if (0 <= tP1[0] && tP1[0] < mapMana.mapData[tP1[1]].Length)
							{
								MapChip2 data = mapMana.getMapChip(tP1[0], tP1[1]);

								//入れる場所かどうか
								if (data != null)
								{
									// Road cells are refused; any other non-null chip in range is
									// taken.
									if (data.defType != MapChip2.DEF_TYPE_ROAD)
									{
										//travelerに座標情報を入れる
										moveSpeed_ = new Vector2D();
										// Only one of w and h is nonzero, each -1 or 1, and each
										// direction maps to a diagonal screen step; for example h
										// = -1 gives (+2, -1) pixels per frame before the
										// mul(4096) call.
										int w = tP1[0] - apos[0];
										int h = tP1[1] - apos[1];
										if (w < 0)
										{
											moveSpeed_.x = -maxSpeed;
											moveSpeed_.y = -maxSpeed / 2;
										}
										else if (0 < w)
										{
											moveSpeed_.x = +maxSpeed;
											moveSpeed_.y = +maxSpeed / 2;
										}
										if (h < 0)
										{
											moveSpeed_.x = +maxSpeed;
											moveSpeed_.y = -maxSpeed / 2;
										}
										else if (0 < h)
										{
											moveSpeed_.x = -maxSpeed;
											moveSpeed_.y = +maxSpeed / 2;
										}
										moveSpeed_.mul(4096);
										nextPos_ = new Vector2D(tP1[0], tP1[1]);

										// Stored for the lock check at the top of process.
										lockPanelID_ = data.chipType;

										scrNum_ = SCR_MOVE;
										// Returning here skips the harvest icon and flame updates
										// at the end of process for this frame.
										return;
									}
									else
									{
										oldAngle_++;
									}
								}
								else
								{
									oldAngle_++;
								}
							}
							else
							{
								oldAngle_++;
							}
						}
						else
						{
							oldAngle_++;
						}
					}
					else
					{
						oldAngle_++;
					}
					if (tA.Length - 1 < oldAngle_) { oldAngle_ = 0; }
				}
			}
			else if (scrNum_ == SCR_MOVE)
			{
				//旅人をセルの下部真ん中に持ってく
				Human.colAnchorPos(nextPos_.x, nextPos_.y);

				int dx = (Human.work_[AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
				int dy = (Human.work_[AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
				// Distance is measured from where the worker would be after this frame's step, so
				// it stops before overshooting and the snap below covers the rest.
				int mx = (dx - (worker.drawInfo.x + moveSpeed_.x)) / 4096;
				int my = (dy - (worker.drawInfo.y + moveSpeed_.y)) / 4096;

				int mv = MyCanvas.sqrt(mx * mx + my * my);
				// Uses <=, unlike the other walking states, so a remaining distance of exactly
				// maxSpeed still takes a step.
				if (maxSpeed <= mv)//直線距離が移動スピードより大きい場合
				{
					worker.playAnime(AppData.workerAnime);
					worker.drawInfo.x += moveSpeed_.x;
					worker.drawInfo.y += moveSpeed_.y;
					if (0 < moveSpeed_.x)
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_RIGHT_MOVE;
					}
					else
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
					}
				}
				else
				{
					//目的位置に到着
					worker.drawInfo.x = dx;
					worker.drawInfo.y = dy;
					tX = worker.drawInfo.x / 4096 + CHAR_W / 2;
					tY = worker.drawInfo.y / 4096 + CHAR_H;
					// Refreshed from the snapped position so the chip lookup below sees the
					// arrival cell, not the one read at the start of the frame.
					apos = AppData.getCellLocation(tX, tY, apos);

					scrNum_ = SCR_LEFT_TURN;

					//ここで目的地のパネルのタイプを見てどれになるかふりわける
					MapChip2 tStepData = mapMana.getMapChip(apos[0], apos[1]);
					if (tStepData.harvestList != null)
					{
						if (tStepData.harvestLock_ == AppData.NO)
						{
							//リストで行動が決まる
							int tCount = 0;
							for (int i = 0; i < tStepData.harvestList.Length; i++)
							{
								if (0 < tStepData.harvestList[i])
								{
									tCount++;
									tStepData.harvestLock_ = AppData.YES;

									// Rolled again for each positive entry, so the last roll
									// decides: a result of at most 80 goes to SCR_GO_CENTER,
									// otherwise SCR_LITTLE_STOP.
									if (gc_.getRandInt(100) <= 80)
									{
										scrNum_ = SCR_GO_CENTER;
									}
									else
									{
										scrNum_ = SCR_LITTLE_STOP;
									}
								}
							}
							// A list with no positive entry is treated like a missing list.
							if (tCount == 0)
							{
								scrNum_ = SCR_STOP;
							}
						}
					}
					else
					{
						scrNum_ = SCR_STOP;
					}
				}
			}
			else if (scrNum_ == SCR_STOP)
			{
				//ちょっと止まろう
				if (littleStopFlag_ == AppData.ERR_NUM)
				{
					if (gc_.getRandInt(100) <= 40)
					{
						littleStopFlag_ = AppData.YES;
					}
					else
					{
						littleStopFlag_ = AppData.NO;
					}
				}

				// The stop ends once the counter passes the timer: after 16 frames normally, 26
				// when the flag is YES.
				int tTimer = 15;
				if (littleStopFlag_ == AppData.YES)
				{
					tTimer = 25;
				}

				littleStopCount_++;
				worker.playAnime(AppData.workerAnime);
				// The animation counter is reset on every frame of standing still.
				worker.animeCount.reset();

				if (littleStopFlag_ == AppData.YES)
				{
					// Flips at counts 5, 10, 15 and 20, four turns in all, so the worker ends
					// facing the way it started.
					if (littleStopCount_ <= LITTLE_STOP_MAX && littleStopCount_ % 5 == 0)
					{
						//キャラを逆に向かせる
						if (worker.drawInfo.animeState == AppData.WORKER_ANIME_RIGHT_MOVE)
						{
							worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
						}
						else if (worker.drawInfo.animeState == AppData.WORKER_ANIME_LEFT_MOVE)
						{
							worker.drawInfo.animeState = AppData.WORKER_ANIME_RIGHT_MOVE;
						}
					}
				}

				// Clearing the flag makes the next stop roll again.
				if (tTimer < littleStopCount_)
				{
					littleStopFlag_ = AppData.ERR_NUM;
					littleStopCount_ = 0;
					scrNum_ = SCR_LEFT_TURN;
				}
			}
			else if (scrNum_ == SCR_LITTLE_STOP)
			{
				//お仕事しゅーりょー

				//ちょっと止まろう
				littleStopCount_++;
				worker.playAnime(AppData.workerAnime);
				worker.animeCount.reset();

				if (littleStopCount_ % 5 == 0)
				{
					//キャラを逆に向かせる
					if (worker.drawInfo.animeState == AppData.WORKER_ANIME_RIGHT_MOVE)
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
					}
					else if (worker.drawInfo.animeState == AppData.WORKER_ANIME_LEFT_MOVE)
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_RIGHT_MOVE;
					}
				}

				if (LITTLE_STOP_MAX <= littleStopCount_)
				{
					littleStopCount_ = 0;
					scrNum_ = SCR_GO_CENTER;//戻る判定へ
				}
			}
			else if (scrNum_ == SCR_GO_CENTER)
			{
				// Cell to screen: x = (col - row) * STEP_X, y = (col + row) * STEP_Y, the same
				// mapping as the constructor, then offset to the chip centre with the feet on it.
				int dx = nextPos_.x * MapChip2.STEP_X - nextPos_.y * MapChip2.STEP_X;
				int dy = nextPos_.y * MapChip2.STEP_Y + nextPos_.x * MapChip2.STEP_Y;
				dx = (dx + MapChip2.CHIP_SIZE_W / 2 - CHAR_W / 2) * 4096;
				dy = (dy + MapChip2.CHIP_SIZE_H / 2 - CHAR_H) * 4096;

				int mx = (dx - worker.drawInfo.x) / 4096;
				int my = (dy - worker.drawInfo.y) / 4096;

				int mv = MyCanvas.sqrt(mx * mx + my * my);
				if (maxSpeed < mv)//直線距離が移動スピードより大きい場合
				{
					worker.playAnime(AppData.workerAnime);
					int ax = maxSpeed * 4096;
					int ay = (maxSpeed / 2) * 4096;
					ax = ax * (mx * 100 / mv) / 100;
					ay = ay * (my * 100 / mv) / 100;
					worker.drawInfo.x += ax;
					worker.drawInfo.y += ay;
					if (0 < ax)
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_RIGHT_MOVE;
					}
					else
					{
						worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
					}
				}
				else
				{
					//目的位置に到着
					worker.drawInfo.x = dx;
					worker.drawInfo.y = dy;

					// The harvest animation starts from a reset counter so SCR_HARVEST can time
					// the icon by its pass count.
					worker.drawInfo.animeState = AppData.WORKER_ANIME_HARVEST;
					worker.animeCount.reset();
					//ここでマップテーブルの内容を見て勝手に持ち逃げする
					//収穫待ち
					mx = nextPos_.x * MapChip2.STEP_X - nextPos_.y * MapChip2.STEP_X;
					my = nextPos_.y * MapChip2.STEP_Y + nextPos_.x * MapChip2.STEP_Y;

					scrNum_ = SCR_HARVEST;
				}
			}
			else if (scrNum_ == SCR_HARVEST)
			{
				int tCount = 0;

				//get harvest
				MapChip2 data = mapMana.getMapChip(apos[0], apos[1]);
				if (data.harvestList != null && getHarvestNum_ == AppData.ERR_NUM)
				{
					bool result = false;
					// A due item event is consumed first: the flag is cleared and the next due
					// time is drawn between the panel event's min and max rates.
					if (data.itemHarvestFlag == AppData.YES)
					{
						data.itemHarvestFlag = AppData.NO;
						data.itemHarvestNowTime = 0;

						int tMin = ap_.panelEventList[data.getEventType()].itemGetMinRate;
						int tMax = ap_.panelEventList[data.getEventType()].itemGetMaxRate;
						data.itemHarvestNextTime = gc_.getRand(tMin, tMax);
						//旅人に話しかけさせる
						if (gc_.getRandInt(100) <= 75)
						{
							//プレゼントパネルが5枚以下ならプレゼント拾いに行く
							int tPresentNum = 0;
							// Counts presents across the whole field map held in AppData; one is
							// reserved only when fewer than 5 exist and this cell has none.
							for (int i = 0; i < ap_.fieldMapMana.mapData.Length; i++)
							{
								for (int j = 0; j < ap_.fieldMapMana.mapData[i].Length; j++)
								{
									if (ap_.fieldMapMana.mapData[i][j].presentFlag == AppData.YES)
									{
										tPresentNum++;
									}
								}
							}
							//すでにプレゼントがある場合はあるんずよ
							if (tPresentNum < 5 && data.presentFlag != AppData.YES)
							{
								// A present gain is a sightseeing gain of 1 and credits the player
								// nothing here; the flag reaches the chip only when the harvest
								// finishes.
								presentReserve_ = AppData.YES;
								getHarvestType_ = MapChip2.HARVEST_TYPE_SIGHTSEEING;//観光を増やす
								getHarvestNum_ = 1;

								result = true;
							}
						}
					}
					if (!result)
					{
						//harvestlistを最初からみて０以外のやつを初期化してそれを返す
						for (int i = 0; i < data.harvestList.Length; i++)
						{
							if (0 < data.harvestList[i])
							{
								if (ap_.checkExeEvent(AppData.EVENT_FIRST_HARVEST))
								{
									ap_.exeFixedEvent(AppData.EVENT_FIRST_HARVEST);
								}

								//取得可能なのはレベル次第で決まる
								//レベルが足りなくてもこれば取れるんだけど、それはパネル自体の作りでコントロールできるのでパネルを作りこむように

								int tType = AppData.getInstance().panelEventList[data.getEventType()].harvestList[i];
								tType = PanelData.harvestTypeList[tType];
								if (tType == MapChip2.HARVEST_TYPE_WORK_POINT)
								{
									ap_.player.addWorkPoint(data.harvestList[i]);
									ap_.player.moneyTableAdd[Player.TABLE_WORK_POINT][Player.TABLE_MONEY_IN] += data.harvestList[i];
									getHarvestType_ = MapChip2.HARVEST_TYPE_WORK_POINT;//労働力
								}
								if (tType == MapChip2.HARVEST_TYPE_FOOD_POINT)
								{
									ap_.player.addFood(data.harvestList[i]);
									ap_.player.moneyTableAdd[Player.TABLE_FOOD][Player.TABLE_MONEY_IN] += data.harvestList[i];
									getHarvestType_ = MapChip2.HARVEST_TYPE_FOOD_POINT;//食
								}
								getHarvestNum_ = data.harvestList[i];

								break;
							}
						}
					}
				}

				if (getHarvestNum_ != AppData.ERR_NUM)
				{
					// When playAnime reports true, one entry is used up: the first positive entry
					// is zeroed and the held gain cleared, whether the gain came from that entry
					// or from a present.
					if (worker.playAnime(AppData.workerAnime, worker.drawInfo.animeState, 6, true))
					{
						if (data.harvestList != null)
						{
							//収穫手続き余力
							tCount = 0;
							for (int i = 0; i < data.harvestList.Length; i++)
							{
								if (0 < data.harvestList[i])
								{
									data.harvestList[i] = 0;
									getHarvestNum_ = AppData.ERR_NUM;
									break;
								}
							}

							for (int i = 0; i < data.harvestList.Length; i++)
							{
								if (0 < data.harvestList[i])
								{
									tCount++;
								}
							}

							// With every entry used, the chip is unlocked and the worker restarts
							// from SCR_GO_BOTTOM; otherwise it stays in SCR_HARVEST and picks the
							// next entry on the following frame.
							if (tCount == 0)
							{
								data.harvestLock_ = AppData.NO;
								// An existing present is left alone; otherwise presentFlag becomes
								// YES or NO from the reservation.
								if (data.presentFlag != AppData.YES)
								{
									if (presentReserve_ == AppData.YES)
									{
										//プレゼントアイコンの表示はなくす
										harvestIcon = null;

										if (ap_.checkExeEvent(AppData.EVENT_FIRST_GET_PRESENT))
										{
											ap_.exeFixedEvent(AppData.EVENT_FIRST_GET_PRESENT);
										}
									}

									//nextPos_等が変わらないとプレゼントフラグが消えてしまうのでこれ発動
									//処理してるのはメインのテーブルじゃないので
									data.presentFlag = presentReserve_;
								}
								presentReserve_ = AppData.NO;
								scrNum_ = SCR_GO_BOTTOM;
							}
						}
					}
					else
					{
						// The icon is made once, on the frame the animation pass count is 2, at
						// the cell's screen x plus 40 and 15 pixels above the worker; its
						// coordinates are plain pixels, not fixed-point.
						if (worker.animeCount.getPassCount() == 2)
						{
							//お仕事しゅーりょー
							if (harvestIcon == null)
							{
								harvestIcon = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
								int dx = nextPos_.x * MapChip2.STEP_X - nextPos_.y * MapChip2.STEP_X;
								int dy = nextPos_.y * MapChip2.STEP_Y + nextPos_.x * MapChip2.STEP_Y;
								harvestIcon.drawInfo.x = dx + 40;
								harvestIcon.drawInfo.y = worker.drawInfo.y / 4096 - 15;
								harvestIcon.workerHarvestNum_ = getHarvestNum_;
								harvestIcon.workerHarvestType_ = getHarvestType_;
							}
						}
					}
				}
			}

			// The icon is dropped when moveIconPro reports true.
			if (harvestIcon != null && harvestIcon.moveIconPro())
			{
				harvestIcon = null;
			}

			if (0 < ap_.player.stateList[Player.STATE_HARVEST_UP_TIME])
			{
				flameCount_.countTypePassCountLoop(false, 2);
			}
		}

		/// <summary>
		/// The flame overlay is drawn first, only while harvest-up is active and the worker is
		/// harvesting, then the character at its pixel position over it.
		/// </summary>
		public void draw(Graphics g)
		{
			if (0 < ap_.player.stateList[Player.STATE_HARVEST_UP_TIME])
			{
				// Each flame frame is a 26-pixel-wide slice of the strip, chosen by the counter's
				// pass count.
				int tImgX = flameCount_.getPassCount() * 26;

				int dx = worker.drawInfo.x / 4096 - Human.CHAR_W / 2;
				int dy = worker.drawInfo.y / 4096 - Human.CHAR_H / 2 - 4;
				if (worker.drawInfo.animeState == AppData.WORKER_ANIME_HARVEST)
				{
					dy -= 4;
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_WORKER_FLAME), dx, dy, tImgX, 0, 26, 34);
				}
			}


			//キャラ
			worker.drawAnime(g, ap_.getCommonImg(), AppData.workerAnime[worker.drawInfo.animeState],
					worker.drawInfo.x / 4096, worker.drawInfo.y / 4096);
		}

		/// <summary>
		/// Shows the held gain above the worker; sightseeing gains show only an icon, with no
		/// number.
		/// </summary>
		public void drawHarvestIcon(Graphics g)
		{
			if (harvestIcon == null)
			{
				return;
			}

			// The vertical position comes from getMoveIconHeight, taken relative to the icon's own
			// y.
			int tImgY = harvestIcon.getMoveIconHeight(harvestIcon.drawInfo.y) - harvestIcon.drawInfo.y;
			if (harvestIcon.workerHarvestType_ != MapChip2.HARVEST_TYPE_SIGHTSEEING)
			{
				AppData.drawNumImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST), ""
						+ harvestIcon.workerHarvestNum_, harvestIcon.drawInfo.x, tImgY, 40, 71, 7, 9, 0, AppData.ANCHOR_CENTER);
			}

			//食か労働か
			if (harvestIcon.workerHarvestType_ == MapChip2.HARVEST_TYPE_WORK_POINT)
			{
				// Work and food use neighbouring 16×16 cells of the same sheet.
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), harvestIcon.drawInfo.x - 20, tImgY - 2 - 2, 0, 0, 16, 16);
			}
			else if (harvestIcon.workerHarvestType_ == MapChip2.HARVEST_TYPE_FOOD_POINT)
			{
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), harvestIcon.drawInfo.x - 20, tImgY - 2 - 2, 16, 0, 16, 16);
			}
			else if (harvestIcon.workerHarvestType_ == MapChip2.HARVEST_TYPE_SIGHTSEEING)
			{
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), harvestIcon.drawInfo.x - 10, tImgY - 2 - 2, 48, 64, 16, 16);
			}
		}

		/// <summary>
		/// Writes a fixed sequence of ints that load reads back in the same order; a null
		/// moveSpeed_ or nextPos_ is written as a pair of ERR_NUM values. The stop counter, stop
		/// flag, harvest icon and flame counter are not part of the record.
		/// </summary>
		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, worker.drawInfo.x);
			MyConnection.writeIntToSp(output, worker.drawInfo.y);
			MyConnection.writeIntToSp(output, worker.drawInfo.animeState);

			MyConnection.writeIntToSp(output, createPos.x);
			MyConnection.writeIntToSp(output, createPos.y);
			MyConnection.writeIntToSp(output, oldAngle_);

			if (moveSpeed_ == null)
			{
				MyConnection.writeIntToSp(output, AppData.ERR_NUM);
				MyConnection.writeIntToSp(output, AppData.ERR_NUM);
			}
			else
			{
				MyConnection.writeIntToSp(output, moveSpeed_.x);
				MyConnection.writeIntToSp(output, moveSpeed_.y);
			}

			if (nextPos_ == null)
			{
				MyConnection.writeIntToSp(output, AppData.ERR_NUM);
				MyConnection.writeIntToSp(output, AppData.ERR_NUM);
			}
			else
			{
				MyConnection.writeIntToSp(output, nextPos_.x);
				MyConnection.writeIntToSp(output, nextPos_.y);
			}

			MyConnection.writeIntToSp(output, getHarvestNum_);
			MyConnection.writeIntToSp(output, getHarvestType_);
			MyConnection.writeIntToSp(output, scrNum_);
			MyConnection.writeIntToSp(output, lockPanelID_);
			MyConnection.writeIntToSp(output, presentReserve_);
		}

		/// <summary>
		/// Used by load, which fills each saved field itself.
		/// </summary>
		private Worker()
		{
		}

		/// <summary>
		/// Places the worker on cell (x, y): the cell is mapped to screen space, offset to the chip
		/// centre and shifted so the feet stand there, in fixed-point; createPos fixes the 3×3
		/// block it may wander in.
		/// </summary>
		public Worker(int x, int y)
		{
			createPos = new Vector2D(x, y);
			int tX = x * MapChip2.STEP_X - y * MapChip2.STEP_X;
			int tY = y * MapChip2.STEP_Y + x * MapChip2.STEP_Y;
			tX += MapChip2.CHIP_SIZE_W / 2;
			tY += MapChip2.CHIP_SIZE_H / 2;
			worker = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
			worker.drawInfo.x = (tX - CHAR_W / 2) * 4096;
			worker.drawInfo.y = (tY - CHAR_H) * 4096;
			worker.drawInfo.animeState = AppData.WORKER_ANIME_LEFT_MOVE;
			oldAngle_ = 0;
			getHarvestNum_ = AppData.ERR_NUM;
			harvestIcon = null;
			littleStopCount_ = 0;
			// ERR_NUM makes the first SCR_STOP roll its stop kind.
			littleStopFlag_ = AppData.ERR_NUM;
			lockPanelID_ = AppData.ERR_NUM;
		}

		/// <summary>
		/// A saved pair of ERR_NUM values becomes null again, so a vector with both components
		/// equal to ERR_NUM cannot survive a round trip.
		/// </summary>
		public static Worker load(DataInputStream input)
		{
			Worker data = new Worker();

			data.worker = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
			data.worker.drawInfo.x = MyConnection.readIntFromSp(input);
			data.worker.drawInfo.y = MyConnection.readIntFromSp(input);
			data.worker.drawInfo.animeState = MyConnection.readIntFromSp(input);

			data.createPos = new Vector2D();
			data.createPos.x = MyConnection.readIntFromSp(input);
			data.createPos.y = MyConnection.readIntFromSp(input);
			data.oldAngle_ = MyConnection.readIntFromSp(input);

			data.moveSpeed_ = new Vector2D();
			data.moveSpeed_.x = MyConnection.readIntFromSp(input);
			data.moveSpeed_.y = MyConnection.readIntFromSp(input);
			if (data.moveSpeed_.x == AppData.ERR_NUM && data.moveSpeed_.y == AppData.ERR_NUM)
			{
				data.moveSpeed_ = null;
			}

			data.nextPos_ = new Vector2D();
			data.nextPos_.x = MyConnection.readIntFromSp(input);
			data.nextPos_.y = MyConnection.readIntFromSp(input);
			if (data.nextPos_.x == AppData.ERR_NUM && data.nextPos_.y == AppData.ERR_NUM)
			{
				data.nextPos_ = null;
			}

			data.getHarvestNum_ = MyConnection.readIntFromSp(input);
			data.getHarvestType_ = MyConnection.readIntFromSp(input);
			data.scrNum_ = MyConnection.readIntFromSp(input);
			data.lockPanelID_ = MyConnection.readIntFromSp(input);
			data.presentReserve_ = MyConnection.readIntFromSp(input);

			return data;
		}
	}
}
