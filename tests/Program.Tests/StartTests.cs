/*
 * Boots the program through a disposable Game wrapper and checks the screen text, the log and
 * EngineHost's static flags. A new game must reach the map with no quit request and no exceptions.
 * A Data folder without xls.bytes, or a disposed server, must end boot in an error dialog and a
 * quit request.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the program through the same scene the host builds.
public class StartTests
{
	[Fact]
	public void NewGameReachesTheMap()
	{
		using (Game g = new Game().newGame()) {
			Assert.Contains("欢迎来到花园", g.screenText());	// the steward greets the new park on the map
			Assert.Contains("500,000", g.screenText());
			Assert.False(EngineHost.QuitRequested);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void BootEndsInTheErrorDialogWhenAPackIsMissing()
	{
		using (Game g = new Game()) {
			string res = Path.Combine(g.dir, "Resources");
			Directory.CreateDirectory(Path.Combine(res, "Data"));
			// Every other file of the built Data folder is copied into the test's own directory,
			// so xls.bytes is the only file absent when the host reads from there.
			foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Data"))) {
				if (Path.GetFileName(f) != "xls.bytes") {
					File.Copy(f, Path.Combine(res, "Data", Path.GetFileName(f)));
				}
			}
			EngineHost.ResourcesPath = res;
			g.start().run("frames 120");
			Assert.Contains("[Dialog] 错误", g.logText());
			Assert.True(EngineHost.QuitRequested);
		}
	}

	[Fact]
	public void BootEndsInTheErrorDialogWhenTheServerIsDown()
	{
		using (Game g = new Game()) {
			g.server.Dispose();
			g.server = null;
			g.start().run("frames 120");
			Assert.Contains("[Dialog]", g.logText());
			Assert.True(EngineHost.QuitRequested);
			Assert.DoesNotContain("观光案内所", g.screenText());
		}
	}
}
