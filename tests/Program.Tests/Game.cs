using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// Runs the program through the host's scene for a test: the server stand-in, a fresh save folder, the log.
public sealed class Game : IDisposable
{
	public readonly List<string> log = new List<string>();
	public readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public GameServerStub.Server server = GameServerStub.Server.Start(0);
	private const int SEED = 14;

	public Game()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
		EngineHost.Reset();
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.Log = s => { lock (log) { log.Add(s); } };
	}

	/// <summary>Builds the scene (boot starts); saves go to the same folder each time.</summary>
	public Game start()
	{
		clearSingletons();
		Host.BuildScene(Path.Combine(dir, "save"));
		// the game's one generator of chances, fixed so that windows and catches come the same way each run
		typeof(mySystem.ui.MyCanvas).GetField("m_Rand", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(mySystem.ui.MyCanvas.getInstance(), new System.Random(SEED));
		return this;
	}

	/// <summary>
	/// A phone starts the program in a fresh process; here each start builds the scene again in the same one,
	/// so the game's singletons of the last scene (canvas, form stack, surfaces, app data) are let go first.
	/// </summary>
	private static void clearSingletons()
	{
		string[] fields = {
			"mySystem.ui.MyCanvas gc_", "form.FormManager instance_", "appli.surface.SurfaceManager instance_",
			"appli.surface.SurfaceManager view_", "appli.surface.SurfaceManager gpad_", "appli.surface.GameView instance_",
			"mySystem.surface.GamePad instance_", "appli.surface.TouchEffectManager instance_",
			"appli.resource.AppData ap_", "appli.resource.AppData gc_",
		};
		foreach (string f in fields) {
			string[] tf = f.Split(' ');
			typeof(appli.resource.AppData).Assembly.GetType(tf[0], true)
				.GetField(tf[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
		}
	}

	/// <summary>Boots and starts a new game named 花园 in the first empty slot; the map is shown after.</summary>
	public Game newGame()
	{
		start();
		return run("frames 80", "key Return", "frames 20", "key Return", "frames 10", "text 花园", "key Return", "frames 60");
	}

	/// <summary>Host script commands (README).</summary>
	public Game run(params string[] script)
	{
		foreach (string line in script) {
			Host.Run(line, dir);
		}
		return this;
	}

	public string logText()
	{
		lock (log) { return string.Join("\n", log); }
	}

	public string screenText()
	{
		return EngineHost.LastFrameText();
	}

	public void Dispose()
	{
		server?.Dispose();
		EngineHost.Log = Console.WriteLine;
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
	}
}
