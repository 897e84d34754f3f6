/*
 * Drives the game from a new game to the map with scripted key, tap, drag and frame steps, then
 * checks the screen text, the player and map state, and the files under the game's save folder.
 * Every test starts from map(), which runs TALK, and then adds its own steps or the shared SLOTS
 * and SYSTEM_MENU lists; g.start() goes back to the title so saved data can be read back in.
 * Player, settings and map values are read and written through AppData.getInstance(), so a value
 * set there is what the next frames run on.
 */
using System;
using System.IO;
using System.Reflection;
using appli.obj;
using appli.resource;
using mySystem.io;
using mySystem.ui;
using mySystem.util;
using UnityEngine;
using Xunit;

// Map-screen jobs walked from the program's start: clock and calendar, auto and manual save, the main and
// system menus, settings, map navigation, vibration, and the save records under them.
public class GameMenuJobsTests
{
	// After a new game: the steward's first talk, then the map with its soft keys 记录 / 菜单.
	private static readonly string[] TALK = { "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10" };
	// Title, then the save-slot screen.
	private static readonly string[] SLOTS = { "frames 80", "key Return", "frames 20", "key Return", "frames 20" };
	// Map -> menu (soft key 2) -> 系统 (5th entry) opened.
	private static readonly string[] SYSTEM_MENU = { "key S", "frames 5", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 5" };

	/// <summary>
	/// Fails at once unless the soft key 菜单 is on screen, so a later failure points at the test's
	/// own steps rather than at the way to the map.
	/// </summary>
	private static Game map()
	{
		Game g = new Game().newGame().run(TALK);
		Assert.Contains("菜单", g.screenText());
		return g;
	}

	private static AppData ap()
	{
		return AppData.getInstance();
	}

	/// <summary>Sets the clock just before the end of the week (the steps in between are the same ticks).</summary>
	private static void nearWeekEnd(int day)
	{
		ap().player.stateList[Player.STATE_DAY] = day;
		// Two ticks short of TimeDayWidth: at one tick a frame the week rolls over early in the
		// caller's next run, so day 3 becomes day 4 in the first test.
		ap().player.stateList[Player.STATE_HOUR] = FieldMapManager.TimeDayWidth - 2;
	}

	[Fact]
	public void ClockTicksWeeksAndTheMonthEndMovesTheMoneyOnTheMap()
	{
		using (Game g = map()) {
			int hour = ap().player.stateList[Player.STATE_HOUR];
			g.run("frames 20");
			// STATE_HOUR counts ticks, so 20 frames at normal speed add exactly 20; the settings
			// test gets the same 20 from 10 frames at 高速.
			Assert.Equal(hour + 20, ap().player.stateList[Player.STATE_HOUR]);		// one tick a frame
			Assert.Contains("500,000", g.screenText());

			nearWeekEnd(3);		// 1年1月4周 ends: month accounts
			// The two Return presses close the month-end windows before the new date and balance
			// are read.
			g.run("frames 10", "key Return", "frames 10", "key Return", "frames 10");
			Assert.Equal(4, ap().player.stateList[Player.STATE_DAY]);				// 1年2月1周
			long money = ap().player.getMoney();
			// The month end has taken money out, and the map then draws the new balance in the
			// same comma form that commaSeparate gives.
			Assert.True(money < 500000);
			Assert.Contains(MyCanvas.commaSeparate(money), g.screenText());
		}
	}

	[Fact]
	public void WeekEndWritesTheAutoSaveTheTitleOffers()
	{
		using (Game g = map()) {
			nearWeekEnd(0);
			g.run("frames 10");
			// No manual save was made; UpArrow on the slot screen reaches the resume entry, which
			// carries the auto data the week end wrote, dated 1月2周 because day 0 rolled over to
			// day 1.
			g.start().run(SLOTS).run("key UpArrow", "frames 5");
			Assert.Contains("从中断数据再开", g.screenText());
			Assert.Contains(" 1月2周", g.screenText());
			g.run("key Return", "frames 30");
			Assert.Equal(1, ap().player.stateList[Player.STATE_DAY]);
			Assert.Contains("菜单", g.screenText());
		}
	}

	[Fact]
	public void ManualSaveThenContinueGivesTheSameMoneyDateAndMap()
	{
		using (Game g = map()) {
			nearWeekEnd(3);
			g.run("frames 10", "key Return", "frames 10", "key Return", "frames 10", "hold LeftArrow 20", "frames 10");
			long money = ap().player.getMoney();
			int day = ap().player.stateList[Player.STATE_DAY];
			// Money, day and every tile are captured before saving so that the load can be
			// compared value by value.
			int[] chips = chipTypes();
			// Key A is the soft key 记录; Return picks the first slot, which the message then names.
			g.run("key A", "frames 5");
			Assert.Contains("请选择记录的位置", g.screenText());
			g.run("key Return", "frames 5");
			Assert.Contains("存档栏1记录完毕", g.screenText());
			g.run("frames 50");

			// The slot screen already shows the saved date and money before the slot is loaded.
			g.start().run(SLOTS);
			Assert.Contains(" 1年 2月1周", g.screenText());
			Assert.Contains(MyCanvas.commaSeparate(money) + "円", g.screenText());
			g.run("key Return", "frames 30");
			Assert.Equal(money, ap().player.getMoney());
			Assert.Equal(day, ap().player.stateList[Player.STATE_DAY]);
			Assert.Equal(chips, chipTypes());
			Assert.Contains(MyCanvas.commaSeparate(money), g.screenText());
			// Any exception counted during the frames fails the test, even if the screen looked
			// right.
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	private static int[] chipTypes()
	{
		// Flattens the map row by row as chipType * 10 + unLockState (type 3 with state 1 gives
		// 31), so one array equality covers both fields of every tile; every row must be as long
		// as row 0.
		MapChip2[][] data = ap().fieldMapMana.mapData;
		int[] types = new int[data.Length * data[0].Length];
		for (int i = 0; i < data.Length; i++) {
			for (int j = 0; j < data[i].Length; j++) {
				types[i * data[0].Length + j] = data[i][j].chipType * 10 + data[i][j].unLockState;
			}
		}
		return types;
	}

	[Fact]
	public void MenuEntriesOpenAndTheSystemMenuGoesBackToTheTitle()
	{
		using (Game g = map()) {
			int[][] month = ap().player.moneyTable[Player.TABLE_TIME_MONTH];
			// The month's table is filled before the menu opens so that the report has income to
			// show.
			month[Player.TABLE_INFO_OFFICE][Player.TABLE_MONEY_IN] = 17800;		// guests paid
			month[Player.TABLE_GUEST][Player.TABLE_MONEY_IN] = 15;				// and were counted
			g.run("key S", "frames 5");
			foreach (string entry in new[] { "行动", "研究", "钓鱼", "信息", "系统" }) {
				Assert.Contains(entry, g.screenText());
			}
			// Three DownArrow presses move from 行动 to 信息, the fourth entry; the first Return opens
			// it and the second opens the money report.
			g.run("key DownArrow", "frames 3", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 5", "key Return", "frames 5");
			Assert.Contains("收支报告", g.screenText());
			Assert.Contains("500,000円", g.screenText());		// money report values
			Assert.Contains("\t17,800円", g.screenText());		// the month's income: yen only

			// Each S steps back one level, and three of them reach the map again.
			g.run("key S", "frames 5", "key S", "frames 5", "key S", "frames 5");
			Assert.Contains("菜单", g.screenText());
			g.run("key S", "frames 5", "key DownArrow", "frames 3", "key Return", "frames 5");	// 信息 -> 系统 (menu keeps its focus)
			Assert.Contains("前往标题", g.screenText());
			// The third 系统 entry opens the play guide, whose page counter RightArrow moves from 1
			// to 2.
			g.run("key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 5");
			Assert.Contains("玩法 1/", g.screenText());
			g.run("key RightArrow", "frames 3");
			Assert.Contains("玩法 2/", g.screenText());
			g.run("key Return", "frames 5", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 5");
			Assert.Contains("返回标题吗？", g.screenText());
			// LeftArrow picks the answer in the confirm dialog that goes back to the title.
			g.run("key LeftArrow", "frames 3", "key Return", "frames 100");
			Assert.Contains("开始", g.screenText());
			// Going back to the title leaves slot 1's resume data in save/0001, and the file must
			// not be empty.
			Assert.True(new FileInfo(Path.Combine(g.dir, "save", "0001")).Length > 0);	// auto (中断) data of slot 1
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void SettingsChangeSpeedAndVolumesAndPersist()
	{
		using (Game g = map()) {
			// One DownArrow from the first 系统 entry opens 设定变更.
			g.run(SYSTEM_MENU).run("key DownArrow", "frames 3", "key Return", "frames 5");
			Assert.Contains("设定变更", g.screenText());
			// RightArrow raises the speed row to 高速, two LeftArrow presses lower the next row and
			// one lowers the row after, leaving BGM at 1/5 and SE at 2/5.
			g.run("key RightArrow", "frames 3", "key DownArrow", "frames 3", "key LeftArrow", "frames 3", "key LeftArrow", "frames 3",
				"key DownArrow", "frames 3", "key LeftArrow", "frames 3");
			Assert.Contains("高速", g.screenText());
			Assert.Contains("1/5", g.screenText());
			Assert.Contains("2/5", g.screenText());
			// A source's volume is its level over five (1/5 = 0.2, 2/5 = 0.4), compared to three
			// decimals.
			Assert.Equal(0.2f, soundVolume(1), 3);		// BGM at once
			Assert.Equal(0.4f, soundVolume(0), 3);		// SE
			g.run("key Return", "frames 5", "key S", "frames 5", "key S", "frames 5");

			int hour = ap().player.stateList[Player.STATE_HOUR];
			g.run("frames 10");
			Assert.Equal(hour + 20, ap().player.stateList[Player.STATE_HOUR]);		// 高速: two ticks a frame

			// After a restart the settings come back from storage with the same levels, and the
			// BGM source is set from them again.
			g.start().run(SLOTS);
			Assert.Equal(1, ap().systemSettingInfo_[AppData.SYSTEM_GAME_SPEED]);
			Assert.Equal(1, ap().systemSettingInfo_[AppData.SYSTEM_BGM_VOLUME]);
			Assert.Equal(2, ap().systemSettingInfo_[AppData.SYSTEM_SE_VOLUME]);
			Assert.Equal(0.2f, soundVolume(1), 3);
		}
	}

	/// <summary>The volume of the sound manager's AudioSource (0 SE, 1 BGM).</summary>
	private static float soundVolume(int type)
	{
		// Reads SoundManager's private presenters_ and each presenter's private source_ through
		// reflection; if a field is renamed, GetField returns null and the test fails with a
		// NullReferenceException.
		BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
		Array presenters = (Array)typeof(mySystem.resource.SoundManager).GetField("presenters_", f).GetValue(ap().sndManager);
		object presenter = presenters.GetValue(type);
		AudioSource source = (AudioSource)presenter.GetType().GetField("source_", f).GetValue(presenter);
		return source.volume;
	}

	[Fact]
	public void MapMovesWithCursorKeysDragAndPinchAndATapOpensTheTile()
	{
		using (Game g = map()) {
			FieldMapManager m = ap().fieldMapMana;
			// The tap at 400,290 picks the tile under it, and the wait lets its command window
			// open.
			g.run("tap 400 290", "frames 20");
			Assert.Contains("工事", g.screenText());				// the tapped tile's commands
			g.run("key S", "frames 5");
			Assert.Contains("菜单", g.screenText());
			Assert.Contains("\t田\n", g.screenText());			// the cursor stays on the tapped tile
			g.run("hold LeftArrow 20", "frames 10");
			Assert.DoesNotContain("\t田\n", g.screenText());		// and the keys move it on

			int camX = m.camX_, camY = m.camY_;
			// The finger moves from 240,500 to 100,300, left and up, and both camera values must
			// grow.
			g.run("drag 240 500 100 300", "frames 10");
			Assert.True(m.camX_ > camX && m.camY_ > camY);		// the map follows the finger
			Assert.Contains("菜单", g.screenText());				// a drag opens no tile

			int scale = m.scale_;
			g.run("pinch 240 400 80 200", "frames 5");
			Assert.True(m.scale_ > scale);							// fingers apart: zoom in
		}
	}

	[Fact]
	public void TouchingThePadsSoftKeysActsAsTheKeys()
	{
		using (Game g = map()) {
			// The pad's soft keys lie along y 777: x 428 acts as key S and x 40 as key A.
			g.run("tap 428 777", "frames 10");				// 菜单
			Assert.Contains("行动", g.screenText());
			g.run("tap 428 777", "frames 10");				// 返回
			Assert.DoesNotContain("行动", g.screenText());
			g.run("tap 40 777", "frames 10");				// 记录
			Assert.Contains("请选择记录的位置", g.screenText());
		}
	}

	[Fact]
	public void VibrationRunsOnlyWhileTheSettingIsOn()
	{
		using (Game g = map()) {
			int count = EngineHost.VibrateCount;
			AppData.gc_.VibStart(2);		// what a fish bite calls
			g.run("frames 5");
			// One VibStart raises the host's vibration count by exactly one within five frames.
			Assert.Equal(count + 1, EngineHost.VibrateCount);

			g.run(SYSTEM_MENU).run("key DownArrow", "frames 3", "key Return", "frames 5");
			// Three DownArrow presses reach the fourth settings row, and LeftArrow switches it to
			// 关.
			g.run("key DownArrow", "frames 3", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key LeftArrow", "frames 3");
			Assert.Contains("关", g.screenText());
			g.run("key Return", "frames 5");
			AppData.gc_.VibStart(2);
			g.run("frames 5");
			// With the setting off, the same call leaves the count unchanged, and the stored flag
			// reads 0.
			Assert.Equal(count + 1, EngineHost.VibrateCount);
			Assert.Equal(0, ap().systemSettingInfo_[AppData.SYSTEM_USE_VIB]);
		}
	}

	[Fact]
	public void RecordStoreRefusesARecordWhoseCheckDoesNotMatch()
	{
		using (Game g = map()) {
			Property p = new Property(null, new int[] { 7, -1 }, new long[] { 1L << 40 }, new string[] { "花园" }, new byte[][] { new byte[] { 1, 2 } });
			RecordStore.writeRecord(AppData.RS_SYSTEM, 9, p.toByteArray());
			// The reader has room for three ints, so the record's two come back with the third
			// left at 0; 1L << 40 checks that longs keep bits above 32.
			Property q = new Property(null, new int[3], new long[1], new string[1], new byte[][] { new byte[0] });
			q.load(RecordStore.readRecord(AppData.RS_SYSTEM, 9));
			Assert.Equal(new int[] { 7, -1, 0 }, q.ints);
			Assert.Equal(1L << 40, q.lngs[0]);
			Assert.Equal("花园", q.strs[0]);
			Assert.Equal(new byte[] { 1, 2 }, q.bins[0]);

			string file = Path.Combine(g.dir, "save", "0009");
			byte[] raw = Convert.FromBase64String(File.ReadAllText(file));
			// The file holds base64 text; flipping the lowest bit of the last decoded byte keeps
			// it decodable but no longer matching its check, so readRecord throws
			// IllegalFileException.
			raw[raw.Length - 1] ^= 1;
			File.WriteAllText(file, Convert.ToBase64String(raw));
			Assert.Throws<IllegalFileException>(() => RecordStore.readRecord(AppData.RS_SYSTEM, 9));
		}
	}
}
