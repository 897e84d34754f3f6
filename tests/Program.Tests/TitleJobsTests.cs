/*
 * Boots the program to its title and save-slot screens and drives them with keys, taps, presses,
 * drags and queued dialog answers. It checks the screen text, the log, and EngineHost's static
 * record of quits, opened URLs and exceptions. Several facts save a park with newGame() and then
 * call start() again on the same Game, so the slot screen shows 花园 with 500,000. EngineHost values
 * are static and shared across facts, and the fact that changes the screen size sets it back at
 * its end.
 */
using System;
using System.IO;
using appli.resource;
using appli.surface;
using UnityEngine;
using Xunit;

// Title-screen jobs walked from the program's start through the host's scene (boot, title, slots, dialogs, platform).
public class TitleJobsTests
{
	// Title: intro skipped, start button shown.
	private static readonly string[] TITLE = { "frames 80", "key Return", "frames 20" };
	// Title, then the save-slot screen.
	private static readonly string[] SLOTS = { "frames 80", "key Return", "frames 20", "key Return", "frames 20" };

	// Screen points (480x800) of the title's and slot screen's touch buttons.
	private const string TAP_RANK = "tap 78 748";
	/// <summary>
	/// This is the same screen point as the 110-frame press: a tap opens the site URL, while
	/// holding it opens the support form.
	/// </summary>
	private const string TAP_SITE = "tap 426 748";
	private const string TAP_RECORD_SLOT = "tap 260 410";
	private const string TAP_SUB_NEW = "tap 136 648";
	private const string TAP_SUB_DELETE = "tap 344 648";
	private const string TAP_DIALOG_YES = "tap 188 438";

	/// <summary>
	/// A form whose update throws, pushed onto the form manager so the next frames go through the
	/// game's crash handling.
	/// </summary>
	private class ThrowingForm : form.MyFormBase
	{
		public ThrowingForm() : base(77) { }
		public override bool update() { throw new InvalidOperationException("walk-crash"); }
	}

	[Fact]
	public void BootRegistersWritesTheSettingsAndShowsTheTitle()
	{
		using (Game g = new Game()) {
			g.start().run("frames 40");
			// Forty frames are not enough for the intro; the TITLE steps add 80 more frames and a
			// Return.
			Assert.DoesNotContain("开始", g.screenText());		// intro still running
			g.run(TITLE);
			Assert.Contains("开始", g.screenText());
			Assert.Contains("最高得分", g.screenText());
			Assert.Contains("网站", g.screenText());
			// Boot writes the system settings to save/0000, which must exist and be non-empty.
			Assert.True(new FileInfo(Path.Combine(g.dir, "save", "0000")).Length > 0);	// system settings record
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void LicenceErrorAtBootOffersTheFaqAndQuits()
	{
		using (Game g = new Game()) {
			// With MyMenu false, boot fails with an error. The 'answer yes' is queued before the
			// dialog appears, so the FAQ link ending in #licence is opened and the program quits.
			g.server.MyMenu = false;
			g.start().run("answer yes", "frames 120");
			Assert.Contains("[Dialog] 错误", g.logText());
			Assert.EndsWith("#licence", EngineHost.LastOpenedUrl);
			Assert.StartsWith("http", EngineHost.LastOpenedUrl);
			Assert.True(EngineHost.QuitRequested);
		}
	}

	[Fact]
	public void CrashInAGameFormIsLoggedToTheSystemSaveAndQuits()
	{
		using (Game g = new Game().newGame()) {
			form.FormManager.getInstance().push(new ThrowingForm());
			g.run("frames 5");
			Assert.Contains("[Dialog] 错误: 发生了错误。", g.logText());
			Assert.True(EngineHost.QuitRequested);
			// The exception message is kept in the system save's error string, and the support
			// form shows it after the restart below.
			Assert.Contains("walk-crash", AppData.getInstance().sysSave_.strs[AppData.SYSSAVES_ERROR]);
			// the error log is on disk: the next start's support form (site button held 5 s) shows it
			g.start().run(TITLE);
			g.run("press 426 748 110");			// 网站 held 5.5 s
			Assert.Contains("支持信息", g.screenText());
			Assert.Contains("walk-crash", g.screenText());
		}
	}

	[Fact]
	public void HoldingTheSiteButtonOpensTheSupportFormAndBackCloses()
	{
		using (Game g = new Game()) {
			g.start().run(TITLE);
			g.run("press 426 748 110");			// 网站 held 5.5 s
			Assert.Contains("支持信息", g.screenText());
			Assert.Contains("ver." + AppData.APPLI_VERSION, g.screenText());
			Assert.Contains("\t" + SystemInfo.deviceModel + " ", g.screenText());		// the device and its system
			g.run("key S", "frames 5");
			Assert.DoesNotContain("支持信息", g.screenText());
			Assert.Contains("开始", g.screenText());
		}
	}

	[Fact]
	public void ContinueLoadsTheSavedParkFromTheSlotScreen()
	{
		using (Game g = new Game().newGame()) {
			// newGame() has saved a park, start() reboots to the title, and SLOTS opens the slot
			// screen with that record.
			g.start().run(SLOTS);
			Assert.Contains("花园", g.screenText());
			Assert.Contains("500,000円", g.screenText());
			// Return on the record loads it; 60 frames later the map shows the office and the
			// steward's greeting.
			g.run("key Return", "frames 60");
			Assert.Contains("观光案内所", g.screenText());
			Assert.Contains("欢迎来到花园", g.screenText());
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void CancellingTheParkNameKeepsTheSlotScreen()
	{
		using (Game g = new Game()) {
			g.start().run(SLOTS);
			// An empty 'text' cancels the park-name prompt, and the empty slot screen with its 返回
			// soft key stays instead of a park starting.
			g.run("text", "key Return", "frames 10");
			Assert.Contains("[TextInput] 观光地的名字", g.logText());
			Assert.Contains("空存档", g.screenText());
			Assert.Contains("返回", g.screenText());
			Assert.DoesNotContain("观光案内所", g.screenText());
		}
	}

	[Fact]
	public void DeletingARecordAsksFirstAndEmptiesTheSlot()
	{
		using (Game g = new Game().newGame()) {
			g.start().run(SLOTS);
			// Tapping the record selects it, and the sub-button then opens the delete question.
			g.run(TAP_RECORD_SLOT, "frames 5", TAP_SUB_DELETE, "frames 5");
			Assert.Contains("将会消失", g.screenText());
			g.run("key Return", "frames 5");			// default 否
			Assert.Contains("花园", g.screenText());
			g.run("key Alpha2", "frames 5", "key LeftArrow", "key Return", "frames 10");	// digit 2 = 删除; 是
			Assert.Contains("空存档", g.screenText());
			Assert.DoesNotContain("花园", g.screenText());
		}
	}

	[Fact]
	public void OverwritingARecordStartsANewParkInThatSlot()
	{
		using (Game g = new Game().newGame()) {
			g.start().run(SLOTS);
			g.run(TAP_RECORD_SLOT, "frames 5", TAP_SUB_NEW, "frames 5");
			Assert.Contains("覆盖刚才的", g.screenText());
			// The name is queued before the tap on 是, so the name prompt after the overwrite
			// question takes 新公园.
			g.run("text 新公园", TAP_DIALOG_YES, "frames 60");
			Assert.Contains("欢迎来到新公园", g.screenText());
			g.start().run(SLOTS);
			Assert.Contains("新公园", g.screenText());
		}
	}

	[Fact]
	public void DialogBackKeyClosesWithoutDeleting()
	{
		using (Game g = new Game().newGame()) {
			g.start().run(SLOTS);
			// Alpha2 and LeftArrow reach 是 without confirming, so the back key that follows must
			// leave the record in place.
			g.run("key Alpha2", "frames 5", "key LeftArrow", "frames 2");
			Assert.Contains("是", g.screenText());
			g.run("key Escape", "frames 5");			// soft key 返回: result stays -1
			Assert.DoesNotContain("将会消失", g.screenText());
			Assert.Contains("花园", g.screenText());
		}
	}

	[Fact]
	public void HighScoreScreenAndItsDetailPage()
	{
		using (Game g = new Game().newGame()) {
			g.start().run(TITLE);
			g.run(TAP_RANK, "frames 10");
			Assert.Contains("游戏点数记录", g.screenText());
			Assert.Contains("\t50,500P\n", g.screenText());		// max money 500,000 / 1000
			g.run("key Return", "frames 10");
			Assert.Contains("最高所持金", g.screenText());
			Assert.Contains("500,000日元", g.screenText());
			g.run("key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "frames 2");
			Assert.DoesNotContain("称号", g.screenText());		// scrolled one row
			// Two back keys are needed: the first goes from the detail page to the record list,
			// the second from the list to the title.
			g.run("key Escape", "frames 5", "key Escape", "frames 5");
			Assert.DoesNotContain("游戏点数记录", g.screenText());
			Assert.Contains("开始", g.screenText());
		}
	}

	[Fact]
	public void SiteButtonOpensTheWebSite()
	{
		using (Game g = new Game()) {
			g.start().run(TITLE);
			g.run(TAP_SITE, "frames 5");
			Assert.StartsWith("http", EngineHost.LastOpenedUrl);
			Assert.Contains("pid=14", EngineHost.LastOpenedUrl);
		}
	}

	[Fact]
	public void BackKeyOnTheTitleAsksToQuit()
	{
		using (Game g = new Game()) {
			g.start().run(SLOTS);
			// On the slot screen Escape returns to the title without a dialog; only on the title
			// does Escape ask to quit.
			g.run("key Escape", "frames 5");				// slot screen: 返回 soft key
			Assert.DoesNotContain("[Dialog]", g.logText());
			Assert.DoesNotContain("请选择数据", g.screenText());
			// Answers are queued before the key. 'no' must be logged with the answer and leave
			// QuitRequested false; 'yes' then sets it.
			g.run("answer no", "key Escape", "frames 5");
			Assert.Contains("[Dialog] 确认: 要结束游戏吗？ -> no", g.logText());
			Assert.False(EngineHost.QuitRequested);
			g.run("answer yes", "key Escape", "frames 5");
			Assert.True(EngineHost.QuitRequested);
		}
	}

	[Fact]
	public void ToastIsDrawnByTheCameraForAWhile()
	{
		using (Game g = new Game()) {
			g.start().run(TITLE);
			android.widget.Toast.makeText("toast-walk").show();
			System.Threading.Thread.Sleep(80);
			g.run("frames 2");
			Assert.Contains("toast-walk", g.screenText());
		}
	}

	[Fact]
	public void DraggingMovesTheCamera()
	{
		using (Game g = new Game()) {
			g.start().run(TITLE);
			Vector3 p0 = Camera.main.transform.localPosition;
			// The drag runs from (240,300) to (300,200), which is +60 in x and -100 in y in screen
			// pixels.
			g.run("drag 240 300 300 200");
			Vector3 p1 = Camera.main.transform.localPosition;
			Assert.True(p1.x < p0.x);					// finger right: the view follows, camera goes left
			Assert.True(p1.y < p0.y);					// finger up (screen), camera goes down
		}
	}

	[Fact]
	public void ViewIs240UnitsWideOnEachScreen()
	{
		using (Game g = new Game()) {
			g.start().run(TITLE);
			// The default screen is 480 pixels wide, and the 240-unit view gives a scale ratio of
			// 200. At 720 wide the ratio is 300, so the ratio is the screen width / 240 in
			// hundredths.
			Assert.Equal(240, SurfaceManager.view_.getGameWidth());
			Assert.Equal(200, SurfaceManager.view_.getScaleRatio());
			EngineHost.SetScreenSize(720, 1280);
			g.run("frames 2");
			Assert.Equal(240, SurfaceManager.view_.getGameWidth());
			Assert.Equal(300, SurfaceManager.view_.getScaleRatio());
			// The screen size is static host state, so it is put back for later facts.
			EngineHost.SetScreenSize(Host.SCREEN_W, Host.SCREEN_H);
		}
	}
}
