/*
 * Drives a running game with scripted key, hold and tap commands, and checks both the screen text
 * and game state read straight from the AppData singleton. Each fact starts from map(), which
 * leaves the cursor on the office at (4,5). The cursor paths are fixed moves from that cell, so a
 * walk that goes elsewhere has to move back. Each loop that waits on game state stops after a
 * fixed count, so a window that never closes fails an assertion instead of hanging the run.
 */
using System;
using appli.obj;
using appli.resource;
using Xunit;

// Tile jobs walked from the program's start: the tile menu (SELECT on a map panel), office services, fish
// stocking, feeding, hotel dishes, cards on the map, construction work and the fishing mini-game.
public class TileJobsTests
{
	// After a new game: the steward's first talk, then the map with the cursor on the info office (4,5).
	private static readonly string[] TALK = { "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10" };
	// Cursor from the office to a tile (one cell is 44x22 game pixels, the cursor moves 4 a frame).
	private static readonly string[] TO_POND = { "hold LeftArrow 22", "frames 5" };				// (3,6) 池塘
	/// <summary>
	/// At 4 pixels a frame, 11 held frames move 44 game pixels (one cell width) and 16 frames move
	/// 64. These are plain pixel moves, so they only land on the named tile while the cursor starts
	/// on the office.
	/// </summary>
	private static readonly string[] TO_HOTEL = { "hold LeftArrow 11", "hold DownArrow 16", "frames 5" };	// (5,7) 民宿
	private static readonly string[] TO_EMPTY = { "hold RightArrow 11", "hold DownArrow 5", "frames 5" };	// (5,5) 空地
	// On the 空地 tile: 卡片, the steward's two pages, the card window.
	private static readonly string[] CARD_WINDOW = { "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10" };

	/// <summary>
	/// Starts a new game and presses Return through the steward's five-step talk. Seeing 菜单 is
	/// taken as proof that the map is up with the cursor on the office, which every path constant
	/// assumes.
	/// </summary>
	private static Game map()
	{
		Game g = new Game().newGame().run(TALK);
		Assert.Contains("菜单", g.screenText());
		return g;
	}

	/// <summary>
	/// The game state lives in this singleton, so facts read and change it directly (feed, work
	/// points, picture book) between scripted inputs.
	/// </summary>
	private static AppData ap()
	{
		return AppData.getInstance();
	}

	/// <summary>
	/// Map rows come first: chip(3, 6) reads mapData[6][3], the pond tile.
	/// </summary>
	private static MapChip2 chip(int x, int y)
	{
		return ap().fieldMapMana.mapData[y][x];
	}

	/// <summary>Closes the windows the running park may have opened (a first car, news...).</summary>
	private static Game clear(Game g)
	{
		// Presses Return at most ten times while subEvent still holds windows. It does not check
		// that the queue emptied, so a caller that needs that asserts it itself.
		for (int i = 0; i < 10 && 0 < ap().subEvent.Count; i++) {
			g.run("key Return", "frames 10");
		}
		return g;
	}

	/// <summary>Keys 1 by 1 with a few frames after each.</summary>
	private static void keys(Game g, string key, int n)
	{
		for (int i = 0; i < n; i++) {
			g.run("key " + key, "frames 3");
		}
	}

	/// <summary>Pond tile menu → 撒饵料 with amount+more, confirmed; the result shown and closed.</summary>
	private static void feed(Game g, int more)
	{
		// Expects the pond's commands to be open with the cursor on the first one. Three downs
		// reach 撒饵料, whose amount window shows 个投入.
		keys(g, "DownArrow", 3);
		g.run("key Return", "frames 10");
		Assert.Contains("个投入", g.screenText());
		// RightArrow raises the amount, DownArrow then moves to the confirm row, and the 310-frame
		// wait lets 鱼增加了 appear before it is checked.
		keys(g, "RightArrow", more);
		g.run("key DownArrow", "frames 3", "key Return", "frames 310");
		Assert.Contains("鱼增加了", g.screenText());
		g.run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 20");
	}

	/// <summary>Uses 田卡片 on the 空地 tile (5,5): works and new panels open.</summary>
	private static void useFieldCard(Game g)
	{
		// Walks from the office to (5,5), so it must run right after map(). The same DownArrow and
		// Return as in the card test select the card, and the next Return uses it on the tile
		// under the cursor, with 300 frames for the change to play.
		g.run(TO_EMPTY).run(CARD_WINDOW);
		g.run("key DownArrow", "frames 3", "key Return", "frames 10", "key Return", "frames 300");
		// Up to 14 Returns close the windows the new panels open, and the assertion then requires
		// that none remain.
		for (int i = 0; i < 14 && 0 < ap().subEvent.Count; i++) {
			g.run("key Return", "frames 10");
		}
		Assert.Equal(0, ap().subEvent.Count);
	}

	[Fact]
	public void FeedingAddsFishAndWithoutFeedTheDialogSaysSo()
	{
		using (Game g = map()) {
			MapChip2 pond = chip(3, 6);
			clear(g).run(TO_POND).run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			feed(g, 15);
			// Feeding leaves 30 units of feed. Taking all 30 away leaves 0, so the next feed
			// command must show 没有饵料 instead of the amount window.
			Assert.Equal(30, ap().player.getFoodsNum());
			// setFishInfo holds an int[] per stocked entry, read by the SET_FISH_INFO_* indexes. A
			// positive count shows that feeding added fish.
			Assert.True(0 < ((int[])pond.setFishInfo[0])[MapChip2.SET_FISH_INFO_FISH_NUM]);
			ap().player.subFood(30);
			clear(g).run("key Return", "frames 10");
			Assert.Contains("没有饵料", g.screenText());
		}
	}

	[Fact]
	public void FishingCastsBitesAndCatchesIntoThePictureBook()
	{
		using (Game g = map()) {
			clear(g).run(TO_POND).run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			feed(g, 15);
			ap().player.addFood(100);		// feed for many casts (one each)
			g.run("key DownArrow", "frames 5", "key Return", "frames 10");
			Assert.Contains("决定:抛竿", g.screenText());
			bool caught = false;
			// At most 400 Returns of 6 frames each (2,400 frames) are given for a bite and a
			// catch, and the loop stops at the first 钓到了.
			for (int i = 0; i < 400 && !caught; i++) {
				g.run("key Return", "frames 6");
				caught = g.screenText().Contains("钓到了");
			}
			Assert.True(caught);
			Assert.Contains("新登录到图鉴了！", g.screenText());
			// The catch is taken to be the pond's first stocked species, and FISHING_NUM of its
			// picture-book row must be 1 after this first catch.
			int id = ((int[])chip(3, 6).setFishInfo[0])[MapChip2.SET_FISH_INFO_FISH_ID];
			Assert.Equal(1, ap().player.fishPictureBook[id][Player.FISHING_NUM]);
		}
	}

	[Fact]
	public void SelectOnATileOpensItsCommandsAndBackReturnsToTheMap()
	{
		using (Game g = map()) {
			g.run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");	// office + its first talk
			Assert.Contains("服务", g.screenText());
			Assert.Contains("观光案内所", g.screenText());
			// S acts as the back key here: from the office window it returns to the map, shown by
			// 菜单.
			g.run("key S", "frames 10");
			Assert.Contains("菜单", g.screenText());
			clear(g).run(TO_POND).run("key Return", "frames 10");
			string text = g.screenText();
			Assert.Contains("池塘", text);
			foreach (string command in new string[] { "钓鱼", "工事", "放流", "撒饵料" }) {
				Assert.Contains(command, text);
			}
			g.run("key Return", "frames 10", "key Return", "frames 10", "key S", "frames 10");
			// The pond is 22 frames left of the office. Going 11 back right and 16 down gives the
			// same net move as TO_HOTEL, ending on (5,7).
			clear(g).run("hold RightArrow 11", "hold DownArrow 16", "frames 5", "key Return", "frames 10");	// pond -> hotel
			Assert.Contains("民宿", g.screenText());
			Assert.Contains("料理", g.screenText());
		}
	}

	[Fact]
	public void OfficeServiceIsRemovedAfterTheQuestionAndAddedBackFromTheList()
	{
		using (Game g = map()) {
			MapChip2 office = chip(4, 5);
			g.run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			Assert.Contains("导游服务", g.screenText());
			// The office starts with two services. Answering 是 to 要变更吗？ drops the count to 1, and
			// picking from the catalogue brings it back to 2.
			Assert.Equal(2, office.setInfoOffice.Count);
			g.run("key Return", "frames 10");
			Assert.Contains("要变更吗？", g.screenText());
			g.run("key LeftArrow", "frames 3", "key Return", "frames 10");		// 是
			Assert.Equal(1, office.setInfoOffice.Count);
			Assert.DoesNotContain("导游服务", g.screenText());
			g.run("key DownArrow", "frames 3", "key Return", "frames 10");		// the empty row: the catalogue
			Assert.Contains("导游服务", g.screenText());
			g.run("key Return", "frames 10");
			Assert.Equal(2, office.setInfoOffice.Count);
			Assert.Contains("纪念品店", g.screenText());
		}
	}

	[Fact]
	public void StockingRemovesAFishAndAddsACaughtOneFromThePictureBook()
	{
		using (Game g = map()) {
			MapChip2 pond = chip(3, 6);
			// The species and the pond's three parameters are captured first, so the removal and
			// the re-adding can both be compared against them.
			int id = ((int[])pond.setFishInfo[0])[MapChip2.SET_FISH_INFO_FISH_ID];
			Fish fish = ap().defFishData[id];
			int[] param = { pond.defParamSightseeing, pond.defParamNature, pond.defPramaPopular };
			g.run(TO_POND).run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			keys(g, "DownArrow", 2);
			g.run("key Return", "frames 10");
			Assert.Contains("鱼的变更", g.screenText());
			g.run("key Return", "frames 10", "key LeftArrow", "frames 3", "key Return", "frames 10");	// 是: removed
			Assert.Equal(0, pond.setFishInfo.Count);
			Assert.Equal(new[] { param[0] - fish.addParamSightseeing, param[1] - fish.addParamNature, param[2] - fish.addPramaPopular },
				new[] { pond.defParamSightseeing, pond.defParamNature, pond.defPramaPopular });	// the species' bonus of its stocking goes too
			g.run("key Return", "frames 10", "key Return", "frames 10");	// nothing caught yet: SELECT only goes back
			Assert.Equal(0, pond.setFishInfo.Count);
			// Stocking from the picture book offers species that have a catch count. Setting it to
			// 1 makes this one selectable under 图鉴.
			ap().player.fishPictureBook[id][Player.FISHING_NUM] = 1;		// as after a catch
			g.run("key S", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			Assert.Contains("图鉴", g.screenText());
			g.run("key Return", "frames 10");
			Assert.Equal(1, pond.setFishInfo.Count);
			Assert.Equal(id, ((int[])pond.setFishInfo[0])[MapChip2.SET_FISH_INFO_FISH_ID]);
			// Re-adding the same species restores all three parameters exactly, so its bonus adds
			// back as much as the removal took away.
			Assert.Equal(param, new[] { pond.defParamSightseeing, pond.defParamNature, pond.defPramaPopular });
		}
	}

	[Fact]
	public void HotelDishIsReleasedWarnedAboutAndSetAgain()
	{
		using (Game g = map()) {
			MapChip2 hotel = chip(5, 7);
			g.run(TO_HOTEL).run("key Return", "frames 10", "key Return", "frames 10");
			Assert.Contains("家常饭", g.screenText());
			// Touch point in 480x800 screen pixels for 解除, which releases the hotel's only dish
			// and empties setHotelInfo.
			g.run("tap 252 532", "frames 10");			// 解除
			Assert.Equal(0, hotel.setHotelInfo.Count);
			g.run("key S", "frames 10");
			// The back key warns while the hotel has no dish. The following four Returns lead on
			// to the catalogue, where 家常饭 is picked again.
			Assert.Contains("这家旅馆还没有设置料理。", g.screenText());
			g.run("key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			Assert.Contains("家常饭", g.screenText());		// the catalogue
			g.run("key Return", "frames 10");
			Assert.Equal(1, hotel.setHotelInfo.Count);
		}
	}

	[Fact]
	public void CardIsRefusedOnTheHotelAndChangesTheEmptyPanel()
	{
		using (Game g = map()) {
			g.run(TO_EMPTY).run(CARD_WINDOW);
			Assert.Contains("田卡片", g.screenText());
			// getCardsNum(1) is 2 before the card is used and 1 after. A card refused on the hotel
			// is therefore not spent; only the use on 空地 takes one.
			Assert.Equal(2, ap().player.getCardsNum(1));
			g.run("key DownArrow", "frames 3", "key Return", "frames 10");
			// From (5,5), 22 frames left and 11 down reach the hotel. The move back undoes this
			// exactly, returning the cursor to 空地.
			g.run("hold LeftArrow 22", "hold DownArrow 11", "frames 5", "key Return", "frames 10");	// the hotel
			Assert.Contains("这里不能使用这张卡片", g.screenText());
			g.run("hold RightArrow 22", "hold UpArrow 11", "frames 5", "key Return", "frames 300");	// back on 空地
			Assert.Equal(2, chip(5, 5).chipType);		// 田
			Assert.Equal(1, ap().player.getCardsNum(1));
			Assert.Contains("诞生了", g.screenText());
		}
	}

	[Fact]
	public void WorkNeedsMaterialsUsesThemAndTheWorkersFinishIt()
	{
		using (Game g = map()) {
			useFieldCard(g);
			g.run("key Return", "frames 10", "key DownArrow", "frames 3", "key Return", "frames 10", "key Return", "frames 10", "key Return", "frames 10");
			Assert.Contains("改良工事", g.screenText());
			Assert.Contains("整地工事", g.screenText());
			// Work points start at 100 (90 remain after a start costing 10). Taking 95 leaves 5,
			// below the 10 needed, so the work is refused with 资材不足. The 95 is given back before
			// the retry.
			ap().player.subWorkPoint(95);
			g.run("key Return", "frames 10");			// 整地工事 needs 10
			Assert.Contains("资材不足", g.screenText());
			g.run("key Return", "frames 10");
			ap().player.addWorkPoint(95);
			g.run("key Return", "frames 10");
			Assert.Contains("整地工事开始了", g.screenText());
			Assert.Equal(90, ap().player.getWorkPoint());
			// Starting the work also costs money: the new game's 500,000 becomes 490,000.
			Assert.Equal(490000L, ap().player.getMoney());
			MapChip2 field = chip(5, 5);
			// workFocus is 0 while the tile holds a started work, and it goes to AppData.ERR_NUM
			// once the workers finish.
			Assert.Equal(0, field.workFocus);
			// Putting workTime one tick below workList[0].workTime / 10 * TimeDayWidth places the
			// work at its end, so a few frames reach PRO_WORK_END instead of the whole build time.
			field.workTime = ap().workList[0].workTime / 10 * FieldMapManager.TimeDayWidth - 1;	// the last day
			for (int i = 0; i < 40 && ap().fieldMapMana.proExeNum_ != FieldMapManager.PRO_WORK_END; i++) {
				g.run("frames 10");
			}
			Assert.Equal(FieldMapManager.PRO_WORK_END, ap().fieldMapMana.proExeNum_);
			// Returns close the end-of-work pages until the manager leaves PRO_WORK_END, at most
			// 20 times.
			for (int i = 0; i < 20 && ap().fieldMapMana.proExeNum_ == FieldMapManager.PRO_WORK_END; i++) {
				g.run("key Return", "frames 10");
			}
			Assert.Equal(AppData.ERR_NUM, field.workFocus);
		}
	}

}
