using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GraphicsTests
{
	// Draws through mySystem.ui.Graphics for one frame and returns the screen as the stand-in captures it.
	private static Texture2D frame(System.Action<mySystem.ui.Graphics> draw)
	{
		EngineHost.Reset();
		EngineHost.SetScreenSize(240, 240);
		mySystem.ui.Graphics g = new GameObject("g").AddComponent<mySystem.ui.Graphics>();
		draw(g);
		EngineHost.RunFrame();
		string png = Path.Combine(Path.GetTempPath(), "gfx-test-" + System.Environment.ProcessId + ".png");
		ScreenCapture.CaptureScreenshot(png);
		Texture2D t = new Texture2D(2, 2);
		t.LoadImage(File.ReadAllBytes(png));
		return t;
	}

	// Texture rows count from the bottom; the game's y counts from the top.
	private static Color32 at(Texture2D t, int x, int y)
	{
		return t.GetPixel(x, t.height - 1 - y);
	}

	[Fact]
	public void FillRectHonoursOriginAndClip()
	{
		Texture2D t = frame(g => {
			g.setColor(255, 0, 0);
			g.setOrigin(10, 20);
			g.clipRect(0, 0, 30, 30);
			g.fillRect(-5, -5, 100, 10);
			g.popClip();
			g.setColor(0, 255, 0);
			g.fillRect(100, 100, 2, 2);
		});
		Assert.Equal(255, at(t, 10, 20).r);		// origin shifts the rectangle, the clip cuts its left part
		Assert.Equal(255, at(t, 39, 24).r);
		Assert.Equal(0, at(t, 40, 24).r);		// clipped on the right
		Assert.Equal(0, at(t, 9, 20).r);
		Assert.Equal(0, at(t, 10, 25).r);		// 10 high from y -5
		Assert.Equal(255, at(t, 111, 121).g);	// the clip is gone after popClip
		Assert.Equal(0, at(t, 112, 122).g);
	}

	[Fact]
	public void ScaleMultipliesSizesAndPositions()
	{
		Texture2D t = frame(g => {
			g.scale(200);
			g.setColor(0, 0, 255);
			g.fillRect(5, 5, 3, 3);
		});
		Assert.Equal(255, at(t, 10, 10).b);
		Assert.Equal(255, at(t, 15, 15).b);
		Assert.Equal(0, at(t, 16, 16).b);
		Assert.Equal(0, at(t, 9, 9).b);
	}

	[Fact]
	public void TextIsQueuedAsALabelOfTheFrame()
	{
		frame(g => g.drawString("钓鱼", 12, 34));
		Assert.Contains("钓鱼", EngineHost.LastFrameText());
	}
}
