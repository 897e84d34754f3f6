using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the program through the same scene the host builds.
public class StartTests : IDisposable
{
	private readonly List<string> log_ = new List<string>();
	private readonly string dir_ = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
	private GameServerStub.Server server_ = GameServerStub.Server.Start(0);

	public StartTests()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", server_.Url);
		EngineHost.Reset();
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.Log = s => { lock (log_) { log_.Add(s); } };
	}

	public void Dispose()
	{
		server_?.Dispose();
		EngineHost.Log = Console.WriteLine;
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
	}

	private void run(params string[] script)
	{
		foreach (string line in script) {
			Host.Run(line, dir_);
		}
	}

	private string logText()
	{
		lock (log_) { return string.Join("\n", log_); }
	}

	[Fact]
	public void NewGameReachesTheMap()
	{
		Host.BuildScene(Path.Combine(dir_, "save"));
		run("frames 80", "key Return", "frames 20", "key Return", "frames 10", "text 花园", "key Return", "frames 60");
		Assert.Contains("欢迎来到花园", EngineHost.LastFrameText());	// the steward greets the new park on the map
		Assert.Contains("500,000", EngineHost.LastFrameText());
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void BootEndsInTheErrorDialogWhenAPackIsMissing()
	{
		string res = Path.Combine(dir_, "Resources");
		Directory.CreateDirectory(Path.Combine(res, "Data"));
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Data"))) {
			if (Path.GetFileName(f) != "xls.bytes") {
				File.Copy(f, Path.Combine(res, "Data", Path.GetFileName(f)));
			}
		}
		EngineHost.ResourcesPath = res;
		Host.BuildScene(Path.Combine(dir_, "save"));
		run("frames 120");
		Assert.Contains("[Dialog] 错误", logText());
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void BootEndsInTheErrorDialogWhenTheServerIsDown()
	{
		server_.Dispose();
		server_ = null;
		Host.BuildScene(Path.Combine(dir_, "save"));
		run("frames 120");
		Assert.Contains("[Dialog]", logText());
		Assert.True(EngineHost.QuitRequested);
		Assert.DoesNotContain("观光案内所", EngineHost.LastFrameText());
	}
}
