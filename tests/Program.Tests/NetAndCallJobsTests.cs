/*
 * Exercises the net ranking, the title's version check and a lost server by scripting input into
 * the game, and calls the text, archive, asset, layout, dialog, number-format and stream helpers
 * directly with fixed inputs. The network tests first register data with plain HTTP GETs to the
 * game's server URL, then open the ranking with OPEN_NET_RANK and read the screen text, the dialog
 * log and the host's quit flag. The layout tests find labels in the host's last frame text, where
 * each line holds a rectangle and a text separated by a tab.
 */
using System;
using System.IO;
using System.Net.Http;
using mySystem.io;
using mySystem.util;
using UnityEngine;
using Xunit;

// The net ranking, the version check and the server-down paths through the program, and the
// plain calls (text, archives, assets, streams) each as its caller uses it.
public class NetAndCallJobsTests
{
	// After a new game: the steward's talk closed, then menu -> 系统 -> Net排行榜.
	private static readonly string[] OPEN_NET_RANK = {
		"key Return", "frames 20", "key Return", "frames 20", "key Return", "frames 20", "key Return", "frames 20",
		"key Return", "frames 20", "key S", "frames 10", "key UpArrow", "frames 5", "key Return", "frames 5",
		"key DownArrow", "frames 3", "key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 10" };

	// A call straight to the server stand-in, as another player's phone would make it.
	private static void call(Game g, string cgi)
	{
		// Each call makes and disposes its own HttpClient and blocks on Wait, so the record exists
		// before the game runs; a failed request surfaces as an AggregateException.
		using (HttpClient http = new HttpClient()) {
			http.GetByteArrayAsync(g.server.Url + "/cgi/" + cgi).Wait();
		}
	}

	// The rectangle "x,y,w,h" of the frame's first label that is exactly text.
	private static int[] label(string text)
	{
		// A line matches only with exactly two tab-separated columns and an equal text:
		// "10,20,30,12\t公园" gives {10,20,30,12}. With no match, the test fails and shows the whole
		// frame text.
		foreach (string line in EngineHost.LastFrameText().Split('\n')) {
			string[] cols = line.Split('\t');
			if (cols.Length == 2 && cols[1] == text) {
				return Array.ConvertAll(cols[0].Split(','), int.Parse);
			}
		}
		throw new Xunit.Sdk.XunitException("no label " + text + " in\n" + EngineHost.LastFrameText());
	}

	private static int labelX(string text) { return label(text)[0]; }

	private static int labelY(string text) { return label(text)[1]; }

	[Fact]
	public void NetRankingSendsTheScoreThenShowsMyRankAndARankingPage()
	{
		using (Game g = new Game()) {
			// The rival's score of 987,654,321 is registered before the player starts, so the
			// player's own score can only come second of two.
			call(g, "regist_score.php?uid=RIVAL&pid=14&m=0&s=987654321&r=0");
			g.newGame().run(OPEN_NET_RANK);
			Assert.Contains("Net排行榜", g.screenText());
			g.run("key DownArrow", "frames 3", "key Return", "frames 30");		// 自己的排名: sends the high score
			Assert.Contains("2位/2位", g.screenText());					// sent, and behind the rival in every period
			Assert.Contains("总计", g.screenText());
			g.run("key S", "frames 10", "key DownArrow", "frames 3", "key Return", "frames 10", "key Return", "frames 30");
			string page = g.screenText();									// today's ranking, the page around me
			Assert.Contains("今日的排行榜", page);
			Assert.Contains("RIVAL", page);
			Assert.Contains("987,654,321P", page);
			Assert.Contains("NULLGWDOCOMO", page);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void NetRankingTextLiesInItsWindowAndAnEmptyRankingShowsTheServersText()
	{
		using (Game g = new Game().newGame()) {
			g.run(OPEN_NET_RANK);
			// The order check runs at 720x1280 and then at the host's own size, so the layout must
			// hold at both.
			foreach (int[] size in new[] { new[] { 720, 1280 }, new[] { Host.SCREEN_W, Host.SCREEN_H } }) {
				EngineHost.SetScreenSize(size[0], size[1]);
				g.run("frames 2");
				Assert.True(labelY("游戏点数记录(未登录)") > labelY("Net排行榜"), EngineHost.LastFrameText());	// under the window's title
			}
			g.run("key DownArrow", "frames 3", "key DownArrow", "frames 3", "key Return", "frames 10");	// 排行榜
			Assert.True(labelY("什么时候的排行榜") > labelY("最高游戏点数"));
			g.run("key Return", "frames 30");							// 今日, before any score was sent
			// With no score sent, the server's error text appears as a logged dialog and the
			// ranking period choice stays open.
			Assert.Contains("[Dialog] 错误: 还没有分数", g.logText());
			Assert.Contains("什么时候的排行榜", g.screenText());
		}
	}

	[Fact]
	public void NetRankingShowsTheErrorDialogWhenTheServerGoesDownMidGame()
	{
		using (Game g = new Game().newGame()) {
			g.run(OPEN_NET_RANK);
			// Disposing the server and clearing the field makes the game's next request fail
			// mid-game.
			g.server.Dispose();
			g.server = null;
			g.run("key DownArrow", "frames 3", "key Return", "frames 30");
			Assert.Contains("[Dialog] 错误", g.logText());
			// A failed request shows an error but leaves the game running, unlike the version
			// check below.
			Assert.False(EngineHost.QuitRequested);
			Assert.Contains("Net排行榜", g.screenText());					// back on the ranking's top
		}
	}

	[Fact]
	public void TitleVersionCheckAsksForTheNewerVersionAndEnds()
	{
		using (Game g = new Game()) {
			// A registration with ver=999 makes the title's check see a newer version; within 120
			// frames the game asks for the update and requests quit.
			call(g, "regist.php?uid=NEWER&pid=14&ver=999");				// a newer client has registered
			g.start().run("frames 120");
			Assert.Contains("[Dialog] 通信结果: 实行版本升级", g.logText());
			Assert.True(EngineHost.QuitRequested);
		}
	}

	[Fact]
	public void LicenceCheckerReportsTheRefusal()
	{
		bririlin.unity.licensing.LicenseChecker checker = new bririlin.unity.licensing.LicenseChecker();
		checker.doCheck();
		// Runs at most 100 frames until the checker reaches STATE_RECEIVED; the result must then
		// be anything other than RESULT_ALLOW.
		for (int i = 0; i < 100 && checker.getState() != bririlin.unity.licensing.LicenseChecker.STATE_RECEIVED; i++) {
			EngineHost.RunFrame();
		}
		Assert.Equal(bririlin.unity.licensing.LicenseChecker.STATE_RECEIVED, checker.getState());
		Assert.NotEqual(bririlin.unity.licensing.LicenseChecker.RESULT_ALLOW, checker.getResult());
	}

	[Fact]
	public void LanguageKeepsJapaneseTextAndDropsTheNoTranslateMark()
	{
		// The trailing (char)0x08 is dropped, and a leading backslash becomes ¥.
		Assert.Equal("健康自然公园", Language.translateText("健康自然公园" + (char)0x08));
		Assert.Equal("¥100", Language.translateText("\\100"));
		Assert.Equal("返回", system.BririlinText.LT("返回"));				// Japanese mode: no English table
		// <0> is replaced by the first argument.
		Assert.Equal("删除花园吗？", system.BririlinText.LT("删除<0>吗？", "花园"));
	}

	[Fact]
	public void JarInflaterAndStringUtilReadAPackOfTheBuild()
	{
		byte[] pack = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "title.bytes"));
		JarInflater jar = new JarInflater(pack);
		string[] files = StringUtil.loadStringArray(jar, "readFileList.txt", true);
		Assert.Contains("logo.png", files);
		Assert.True(jar.exist("logo.gif"));								// .gif is looked up as .png
		byte[] logo = jar.getData("logo.gif");
		// Reading by the .gif name returns the .png entry's bytes, so the length equals getSize of
		// the .png; a missing entry gives a null stream and size -1.
		Assert.Equal(jar.getSize("logo.png"), logo.Length);
		Texture2D t = new Texture2D(2, 2);
		Assert.True(t.LoadImage(logo));
		Assert.Null(jar.getInputStream("none.png"));
		Assert.Equal(-1L, jar.getSize("none.png"));
	}

	[Fact]
	public void StringUtilSplitsEscapesFillsAndPads()
	{
		// With all three flags set, the fields are trimmed, the empty field is dropped and the
		// escaped comma stays inside "a,b".
		Assert.Equal(new string[] { "a,b", "c" }, StringUtil.split(" a\\,b , ,c", ",", true, true, true));
		// The escapes \t, \n and \\ become a tab, a newline and one backslash.
		Assert.Equal("x\ty\nz\\", StringUtil.escape("x\\ty\\nz\\\\"));
		// The tab-separated arguments fill <0> and <1> in order.
		Assert.Equal("花园有3条鱼", StringUtil.replace("<0>有<1>条鱼", "花园\t3"));
		// Pads on the left with spaces to width 5.
		Assert.Equal("   ab", StringUtil.formatString("ab", 5));
		Assert.Equal("鱼0", StringUtil.formatString("鱼", 4, '0', true));	// 3 UTF-8 bytes + one pad
	}
	[Fact]
	public void AssetReaderFindsTheLooseResourceAndTextLayoutLaysOutTaggedLines()
	{
		using (Game g = new Game().start()) {
			g.run("frames 5");
			string[] paths = AssetReader.getAccessFilesList("img/arw.gif");
			Assert.StartsWith("img/drawable-xhdpi/", paths[0]);
			Assert.Equal("img/arw.png", paths[paths.Length - 1]);			// the plain path is tried last
			byte[] png = AssetReader.getData("arw.gif");					// Resources/Data/arw.png.bytes
			Assert.True(new Texture2D(2, 2).LoadImage(png));

			mySystem.ui.TextLayout layout = new mySystem.ui.TextLayout(false);
			// The <co> block and the <br> break are both laid out by flush before drawing.
			layout.setText("钓<co=FF0000>鱼</co>场<br>公园");
			layout.flush();
			Assert.True(layout.isEnd());
			mySystem.ui.Graphics gr = new GameObject("layout").AddComponent<mySystem.ui.Graphics>();
			layout.draw(gr, 10, 10);
			EngineHost.RunFrame();
			Assert.True(labelY("公园") > labelY("钓"));						// <br> starts a new line
			Assert.Equal(labelY("钓"), labelY("鱼"));						// the coloured block stays on its line
			Assert.True(labelX("场") > labelX("鱼"));
			layout = new mySystem.ui.TextLayout(false);
			layout.setTextFormat(true);
			layout.setText("公园");
			layout.draw(gr, 10, 100);										// laid out at the graphics' scale
			// The width is one more than 公园's width, leaving no room for 。; label() must still
			// find 公园。 as a single label.
			layout.setSize(layout.getTextWidth() + 1, 100);
			layout.setText("公园。");
			layout.flush();
			layout.draw(gr, 10, 100);
			EngineHost.RunFrame();
			label("公园。");												// a full stop at the line's end stays on it
		}
	}

	[Fact]
	public void Wp8DialogAnswersThroughItsCompleteEvent()
	{
		object answer = null;
		MNWP8Dialog dialog = MNWP8Dialog.Create("错误", "发生了错误。");
		dialog.addEventListener("complete", r => answer = r);
		// OnOkDel fires the complete listener with MNDialogResult.YES.
		dialog.OnOkDel();
		Assert.Equal(MNDialogResult.YES, answer);
	}

	[Fact]
	public void MoneyAndCountsAreWrittenWithCommas()
	{
		// The sign is kept in front of the comma-grouped digits; YEN and UNI write the unit after
		// the number.
		Assert.Equal("-1,234,567", form.MyFormBase.unit(-1234567, true));
		Assert.Equal("12,345日元", form.MyFormBase.YEN("日元", 12345));
		Assert.Equal("3,000人", form.MyFormBase.UNI("人", 3000));
		Assert.Equal("987,654,321", mySystem.ui.MyCanvas.commaSeparate(987654321L));
	}

	[Fact]
	public void StreamsAndClockServeTheirCallers()
	{
		ByteListOutputStream list = new ByteListOutputStream();
		byte[] data = new byte[600];
		for (int i = 0; i < data.Length; i++) {
			data[i] = (byte)i;
		}
		list.write(data, 0, 300);										// spans two 256-byte buffers
		list.write(data, 300, 300);
		list.write(7);
		Assert.Equal(601, list.size());
		Assert.Equal(data, list.toByteArray(0, 600));
		// The last three bytes are read across the end of the array into the single byte that
		// write(7) added.
		Assert.Equal(new byte[] { data[598], data[599], 7 }, list.toByteArray(598, 3));

		string file = Path.Combine(Path.GetTempPath(), "fos-" + Guid.NewGuid().ToString("N"));
		FileOutputStream fos = new FileOutputStream(file);
		fos.write(data, 10, 3);
		// Only the low byte is written, so 0x1FF is stored as 0xFF.
		fos.write(0x1FF);
		fos.close();
		Assert.Equal(new byte[] { 10, 11, 12, 0xFF }, File.ReadAllBytes(file));
		File.Delete(file);

		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		// currentTimeMillis must match the Unix time in milliseconds within one second either way.
		Assert.InRange(java.lang.System.currentTimeMillis(), now - 1000, now + 1000);
	}
}
