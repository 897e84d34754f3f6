// The host: does what Unity and the game's scene do on a phone. It builds the scene, runs frames through
// the engine stand-in and feeds input from a script (see README). No game logic lives here.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
	public const int SCREEN_W = 480;
	public const int SCREEN_H = 800;

	/// <summary>The scene: a camera object (Camera, MyCamera) and the game object (MyCanvas, WWWManager, AppliMain, in that order).</summary>
	public static void BuildScene(string dataDir)
	{
		EngineHost.Reset();
		EngineHost.SetScreenSize(SCREEN_W, SCREEN_H);
		EngineHost.PersistentDataPath = dataDir;
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>().isOrthoGraphic = true;	// a 2D scene: MyCamera sizes the orthographic view
		cam.AddComponent<MyCamera>();
		GameObject game = new GameObject("Game");
		game.AddComponent<mySystem.ui.MyCanvas>();
		game.AddComponent<mySystem.io.WWWManager>();
		game.AddComponent<appli.main.AppliMain>();
	}

	/// <summary>Runs one script command; false once the game has quit.</summary>
	public static bool Run(string line, string outDir)
	{
		int hash = line.IndexOf('#');
		if (hash >= 0 && (hash == 0 || char.IsWhiteSpace(line[hash - 1]))) {
			line = line.Substring(0, hash);
		}
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) {
			return !EngineHost.QuitRequested;
		}
		switch (a[0]) {
		case "frames":
			for (int i = int.Parse(a[1]); i > 0 && !EngineHost.QuitRequested; i--) {
				EngineHost.RunFrame();
			}
			break;
		case "key":
		case "hold":
			KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
			EngineHost.SetKey(k, true);
			for (int i = a[0] == "hold" ? int.Parse(a[2]) : 1; i > 0; i--) {
				EngineHost.RunFrame();
			}
			EngineHost.SetKey(k, false);
			EngineHost.RunFrames(2);
			break;
		case "tap":
			EngineHost.TouchDown(f(a[1]), f(a[2]));
			EngineHost.RunFrames(2);
			EngineHost.TouchUp(f(a[1]), f(a[2]));
			EngineHost.RunFrames(2);
			break;
		case "drag":
			float x0 = f(a[1]), y0 = f(a[2]), x1 = f(a[3]), y1 = f(a[4]);
			EngineHost.TouchDown(x0, y0);
			EngineHost.RunFrame();
			for (int i = 1; i <= 8; i++) {
				EngineHost.TouchMove(x0 + (x1 - x0) * i / 8, y0 + (y1 - y0) * i / 8);
				EngineHost.RunFrame();
			}
			EngineHost.TouchUp(x1, y1);
			EngineHost.RunFrames(2);
			break;
		case "press":
			// a finger held still: each frame lasts its real time, as the game times a long press by the clock
			EngineHost.TouchDown(f(a[1]), f(a[2]));
			for (int i = int.Parse(a[3]); i > 0; i--) {
				EngineHost.RunFrame();
				System.Threading.Thread.Sleep((int)(Time.deltaTime * 1000));
			}
			EngineHost.TouchUp(f(a[1]), f(a[2]));
			EngineHost.RunFrames(2);
			break;
		case "pinch":
			// two fingers on either side of X Y, moved from distance D0 apart to D1 apart
			float cx = f(a[1]), cy = f(a[2]), d0 = f(a[3]) / 2, d1 = f(a[4]) / 2;
			EngineHost.TouchDown(cx - d0, cy, 0);
			EngineHost.TouchDown(cx + d0, cy, 1);
			EngineHost.RunFrame();
			for (int i = 1; i <= 8; i++) {
				float d = d0 + (d1 - d0) * i / 8;
				EngineHost.TouchMove(cx - d, cy, 0);
				EngineHost.TouchMove(cx + d, cy, 1);
				EngineHost.RunFrame();
			}
			EngineHost.TouchUp(0);
			EngineHost.TouchUp(1);
			EngineHost.RunFrames(2);
			break;
		case "answer":
			EngineHost.QueueAnswer(a[1]);
			break;
		case "text":
			EngineHost.QueueText(a.Length > 1 ? line.Trim().Substring(4).Trim() : null);
			break;
		case "shot":
			string png = Path.Combine(outDir, a[1] + ".png");
			ScreenCapture.CaptureScreenshot(png);
			EngineHost.Log("[shot] " + png);
			break;
		default:
			throw new ArgumentException("unknown script command: " + line);
		}
		return !EngineHost.QuitRequested;
	}

	private static float f(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	public static int Main(string[] args)
	{
		if (args.Length < 1) {
			Console.Error.WriteLine("usage: Host SCRIPT [OUTDIR]   (shots and saves go to OUTDIR, default host-out)");
			return 2;
		}
		string outDir = Path.GetFullPath(args.Length > 1 ? args[1] : "host-out");
		Directory.CreateDirectory(outDir);
		GameServerStub.Server server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER"))) {
			server = GameServerStub.Server.Start(0, Console.Out);
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
		}
		try {
			BuildScene(Path.Combine(outDir, "save"));
			foreach (string line in File.ReadAllLines(args[0])) {
				if (!Run(line, outDir)) {
					EngineHost.Log("[host] the game quit");
					break;
				}
			}
		} finally {
			if (server != null) {
				server.Dispose();
			}
		}
		return 0;
	}
}
