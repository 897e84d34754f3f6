using System;
using appli.obj;
using appli.resource;
using UnityEngine;
using Xunit;

// Simulation jobs walked on the map of a new game. Time is moved forward by the game's own
// tick (FieldMapManager.process, as the game-speed setting calls it) or by setting the calendar close
// to the moment a rule fires, as a save from later in the game would.
public class SimulationJobsTests
{
	private static AppData ap { get { return AppData.getInstance(); } }
	private static Player pl { get { return ap.player; } }

	/// <summary>A new game with the greeting windows answered: the map waits for input.</summary>
	private static Game start()
	{
		Game g = new Game().newGame();
		answer(g, 40);
		return g;
	}

	/// <summary>Answers open event windows with Return (up to max presses).</summary>
	private static void answer(Game g, int max)
	{
		for (int i = 0; i < max && 0 < ap.subEvent.Count; i++) {
			g.run("key Return", "frames 2");
		}
	}

	/// <summary>Runs frames, each with speed ticks, until the screen shows text (windows left open).</summary>
	private static bool until(Game g, string text, int frames, int speed)
	{
		for (int f = 0; f < frames; f++) {
			g.run("frames 1");
			if (g.screenText().Contains(text)) {
				return true;
			}
			if (0 < ap.subEvent.Count) {
				if (f % 4 == 0) {
					string t = g.screenText();
					g.run(t.Contains("卡片补给品店") || t.Contains("返回") ? "key S" : "key Return");	// the shop and lists are left at once
				}
				continue;
			}
			for (int k = 1; k < speed; k++) {
				ap.fieldMapMana.process(k);
			}
		}
		return false;
	}

	/// <summary>Puts the calendar a few ticks before the end of week day (STATE_DAY).</summary>
	private static void weekEnds(int day)
	{
		pl.stateList[Player.STATE_DAY] = day;
		pl.stateList[Player.STATE_HOUR] = FieldMapManager.TimeDayWidth - 3;
	}

	[Fact]
	public void TourReminderOpensTheTourListAndAnEndedTourReportsItsGuests()
	{
		using (Game g = start()) {
			FieldMapManager map = ap.fieldMapMana;
			pl.stateList[Player.STATE_TOUR_OPEN] = AppData.YES;
			pl.stateList[Player.STATE_TOUR_WAIT] = 12;
			weekEnds(5);
			Assert.True(until(g, AppData.STRTBL[AppData.STR_TOUR_SIMASYOU], 300, 8), g.screenText());	// weekly check
			Assert.True(until(g, "森林浴之旅", 50, 1), g.screenText());	// the list of found tours
			g.run("key Return", "frames 3");
			Assert.Contains("请选择举办「森林浴之旅」的场所", g.screenText());
			g.run("key S", "frames 3", "key S", "frames 3");	// back to the list, then out
			answer(g, 10);
			Assert.Equal(FieldMapManager.PRO_MAP_SELECT, map.proExeNum_);
			// a tour that was held on the office's panel ends this week
			MapChip2 chip = map.getMapChip(map.arrayPos_.x, map.arrayPos_.y);
			int[] tour = new int[FieldMapManager.TOUR_INFO_ALL_NUM];
			tour[FieldMapManager.TOUR_INFO_POS_X] = chip.Apos.x;
			tour[FieldMapManager.TOUR_INFO_POS_Y] = chip.Apos.y;
			tour[FieldMapManager.TOUR_OPEN_TIME] = pl.stateList[Player.STATE_DAY];
			tour[FieldMapManager.TOUR_INFO_GUEST] = 17;
			map.tourList.Add(tour);
			chip.tourFlag = AppData.YES;
			Assert.True(until(g, AppData.STRTBL[AppData.STR_TOUR_KEKKA2] + 17, 50, 1), g.screenText());
			Assert.Empty(map.tourList);
			Assert.Equal(AppData.NO, chip.tourFlag);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void VisitorsPayAndWorkersHarvest()
	{
		using (Game g = start()) {
			int food = pl.getFoodsNum();
			int work = pl.getWorkPoint();
			Assert.True(until(g, "职员收获了东西！", 1500, 8), g.screenText());
			answer(g, 20);
			until(g, "no such text", 300, 8);	// cars come and drop guests
			Assert.True(0 < pl.stateList[Player.STATE_GUEST_YEAR]);
			Assert.True(0 < pl.moneyTable[Player.TABLE_TIME_YEAR][Player.TABLE_INFO_OFFICE][Player.TABLE_MONEY_IN]);	// guests paid at the office
			Assert.True(food < pl.getFoodsNum() || work < pl.getWorkPoint());
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void MonthEndShowsSalesUpkeepAndBalance()
	{
		using (Game g = start()) {
			weekEnds(3);
			int upkeep = ap.fieldMapMana.colAllCost();
			Assert.True(0 < upkeep);
			Assert.True(until(g, "本月的整体收支为", 50, 1), g.screenText());
			Assert.True(until(g, "维持费为" + mySystem.ui.MyCanvas.commaSeparate(upkeep) + "日元", 100, 1), g.screenText());
			Assert.True(until(g, "日元的", 100, 1), g.screenText());	// ...的黑字 / 的赤字
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void ResearchBudgetSetInTheMenuCompletesTheResearch()
	{
		using (Game g = start()) {
			pl.openResearch[0][0] = AppData.YES;
			g.run("key S", "frames 5", "key DownArrow", "frames 3", "key Return", "frames 5");
			Assert.Contains("每月0円", g.screenText());
			for (int i = 0; i < 10; i++) {
				g.run("key RightArrow");
			}
			Assert.Contains("每月100,000円", g.screenText());
			g.run("key Return", "frames 3", "key S", "frames 5");
			int[] other = pl.moneyTable[Player.TABLE_TIME_YEAR][Player.TABLE_AOTHR];
			int spent = other[Player.TABLE_MONEY_OUT];
			Assert.True(until(g, "的研究完毕", 200, 8), g.screenText());
			Assert.True(until(g, "土地开拓完成了", 400, 1), g.screenText());	// the reward (readBonusScript)
			answer(g, 10);
			g.run("frames 2");
			Assert.Equal(spent + 100000, other[Player.TABLE_MONEY_OUT]);		// the budget is paid and booked
			pl.openResearch[1][0] = AppData.YES;				// 观光企划, whose end is a talk
			pl.openResearch[1][2] = 100000;
			Assert.True(until(g, "花园的研究完成了", 800, 8), g.screenText());	// the talk names the park, as the code passes
			Assert.Equal(1, pl.openResearch[0][1]);	// research level up
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void CaughtFishLetTheStewardFindANewServiceAtTheWeeklyCheck()
	{
		using (Game g = start()) {
			int service = Array.FindIndex(ap.officeList, o => o.name == "钓鱼教室");
			Assert.Equal(AppData.NO, pl.openService[service]);
			pl.fishPictureBook[0][Player.FISHING_NUM] = 3;
			weekEnds(5);
			Assert.True(until(g, "钓鱼教室", 300, 8), g.screenText());	// weekly check
			Assert.Equal(AppData.YES, pl.openService[service]);
		}
	}

	[Fact]
	public void TitleChallengeOpensAndIsWonWithItsReward()
	{
		using (Game g = start()) {
			pl.stateList[Player.STATE_GUEST_YEAR] = 6;
			weekEnds(0);	// the title check runs on even weeks (now2Week 2)
			Assert.True(until(g, "新人园长", 50, 1), g.screenText());
			answer(g, 10);
			pl.stateList[Player.STATE_GUEST_YEAR] = ap.titleList[0].termGuest;
			pl.addMoney((int)ap.titleList[0].termMoney);
			weekEnds(2);
			Assert.True(until(g, "「新人园长」取得了！", 100, 1), g.screenText());
			Assert.NotEqual(AppData.ERR_NUM, pl.getTitleList[0]);
			Assert.Equal(1, pl.getTitleFocus);
		}
	}

	[Fact]
	public void RankingCheckGivesAFishBookRank()
	{
		using (Game g = start()) {
			pl.fishPictureBook[0][Player.FISHING_MAX_SIZE] = 10;
			pl.stateList[Player.STATE_DAY] = 12;	// month 4, week 1
			pl.stateList[Player.STATE_HOUR] = 95;
			Assert.True(until(g, "200位以内", 100, 1), g.screenText());
			Assert.Equal(AppData.YES, pl.getRankList[Player.RANKING_TYPE_FISH][0]);
		}
	}

	[Fact]
	public void BackKeyAtHighSpeedLeavesTheShopAndSoftKey2Free()
	{
		using (Game g = start()) {
			ap.systemSettingInfo_[AppData.SYSTEM_GAME_SPEED] = 1;	// 高速: two ticks a frame
			weekEnds(1);
			Assert.True(until(g, "卡片补给品店", 50, 1), g.screenText());
			g.run("frames 3", "key Escape", "frames 3");	// the shop's 返回
			answer(g, 10);
			g.run("key S", "frames 5");
			Assert.Contains("行动", g.screenText());		// the main menu
		}
	}

	[Fact]
	public void CardShopSellsACardAndRefusesWhenTheBoxIsFull()
	{
		using (Game g = start()) {
			weekEnds(1);	// month 1 week 3 is the shop's day
			Assert.True(until(g, "卡片补给品店", 50, 1), g.screenText());
			long money = pl.getMoney();
			int cards = pl.getAllCardsNum();
			g.run("key Return", "frames 2");
			Assert.Contains("购买了", g.screenText());
			Assert.Equal(cards + 1, pl.getAllCardsNum());
			Assert.True(pl.getMoney() < money);
			ap.save_.ints[AppData.SAVEI_CARD_STOCK_MAX] = pl.getAllCardsNum();
			g.run("key Return", "frames 2");
			Assert.Contains("卡片箱已经满了", g.screenText());
			Assert.Equal(cards + 1, pl.getAllCardsNum());
			g.run("key S", "frames 3");
			Assert.Equal(0, ap.subEvent.Count);
		}
	}

	[Fact]
	public void DatedNewsAndYearEndTalkComeThroughTheEventQueue()
	{
		using (Game g = start()) {
			weekEnds(39);	// year 1, month 11, week 1
			pl.moneyTable[Player.TABLE_TIME_WEEK][0][Player.TABLE_MONEY_IN] = 100;
			Assert.True(until(g, "秋天的观光季节到了", 100, 1), g.screenText());
			Assert.Equal(0, pl.moneyTable[Player.TABLE_TIME_WEEK][0][Player.TABLE_MONEY_IN]);	// the week's block ran on the news' frame too
			answer(g, 20);
			pl.stateList[Player.STATE_DAY] = 47;
			pl.stateList[Player.STATE_HOUR] = FieldMapManager.TimeDayWidth * 3 / 4 - 3;
			Assert.True(until(g, "一年结束了。", 50, 1), g.screenText());
			Assert.True(until(g, "今年的来客数是", 50, 1), g.screenText());
		}
	}

	[Fact]
	public void GuestsRaiseTheFunLevel()
	{
		using (Game g = start()) {
			Assert.True(until(g, "热闹度", 2000, 16), g.screenText());
			int lv = 0;
			foreach (int[] row in ap.fieldMapMana.funExpList) {
				lv += row[2] + row[3];
			}
			Assert.True(0 < lv);
		}
	}

	[Fact]
	public void PlayPointsFollowTheGameAndTheHighScoreIsKept()
	{
		using (Game g = start()) {
			pl.addMoney(2000000);
			pl.fishPictureBook[1][Player.FISHING_NUM] = 4;
			pl.fishPictureBook[1][Player.FISHING_MAX_SIZE] = 33;
			g.run("frames 3", "key S", "frames 5", "key S", "frames 5");	// the menu opens and closes: points are taken
			Assert.Equal(pl.getMoney(), ap.playPointMaxMoney);
			Assert.Equal(4, ap.playPoint[AppData.PLAY_POINT_FISH_NUM]);
			Assert.Equal(33, ap.playPoint[AppData.PLAY_POINT_MAX_FISH_SIZE]);
			Assert.True(0 < ap.getLocalHighscore());
		}
	}
}
