// The example's part of Unity: each scene's objects, built in code as Unity would load the scene file.
// Art is blank: placeholders with no models, textures or sounds behind them.
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The order sets the prefab indexes: 0 is the board, then white and black each as pawn, rook,
	/// knight, bishop, queen, king, so 1 to 12 match what ChessClassicEngine.GetPieceAt returns.
	/// </summary>
	private static readonly string[] pieceNames = { "Board", "WhitePawn", "WhiteRook", "WhiteKnight", "WhiteBishop", "WhiteQueen", "WhiteKing", "BlackPawn", "BlackRook", "BlackKnight", "BlackBishop", "BlackQueen", "BlackKing" };
	private static GameObject[] set, ghostSet;
	private static GameObject square, squareSel;

	private static AudioClip Clip(string name, float length = 0.3f) => new AudioClip { name = name, length = length };

	private static void MakeAssets()
	{
		// Prefabs are made once; every later Build reuses the same objects.
		if (set != null) return;
		set = pieceNames.Select((n, i) => i == 0 ? Player.Asset(n) : Player.Asset(n, typeof(PieceControl))).ToArray();
		// The ghost set skips the board, so its index is one less than set's: ghostSet[0] is the
		// white pawn.
		ghostSet = pieceNames.Skip(1).Select(n => Player.Asset("Ghost" + n, typeof(GhostPieceControl))).ToArray();
		square = Player.Asset("Square", typeof(SquareControl), typeof(Renderer));
		squareSel = Player.Asset("SquareSel", typeof(SquareControlClick), typeof(Renderer));
		SquareControl c = square.GetComponent<SquareControl>();
		SquareControlClick s = squareSel.GetComponent<SquareControlClick>();
		// Both square prefabs share the same three textures.
		c.neutralTexture = s.neutralTexture = new Texture2D { name = "neutral" };
		c.selectedTexture = s.selectedTexture = new Texture2D { name = "selected" };
		c.checkTexture = s.checkTexture = new Texture2D { name = "check" };
	}

	private static ChessRepo Repo(GameObject o)
	{
		ChessRepo r = o.AddComponent<ChessRepo>();
		// All six style slots get the one set, so a change of style looks the same here.
		r.set1 = r.set2 = r.set3 = r.set4 = r.set5 = r.set6 = set;
		r.ghostSet1 = r.ghostSet2 = r.ghostSet3 = r.ghostSet4 = r.ghostSet5 = r.ghostSet6 = ghostSet;
		// Six grab and six drop clips, named grab1 to grab6 and drop1 to drop6.
		r.setAudioClipsGrab = Enumerable.Range(1, 6).Select(i => Clip("grab" + i)).ToArray();
		r.setAudioClipsDrop = Enumerable.Range(1, 6).Select(i => Clip("drop" + i)).ToArray();
		return r;
	}

	private static void Navigation(bool render)
	{
		new GameObject("Navigation").AddComponent<GUINavegation>();
		// Instructions and About pass false, so they get navigation without the render, light and
		// probe objects.
		if (!render) return;
		FasterRender f = new GameObject("Render").AddComponent<FasterRender>();
		f.theLight = new GameObject("Light").AddComponent<Light>();
		f.refProbe = new GameObject("Reflection Probe");
	}

	public static void Build(string scene)
	{
		MakeAssets();
		// A scene name not listed builds nothing but the shared prefabs.
		switch (scene)
		{
			case "Intro":
				GameObject intro = new GameObject("Intro");
				intro.AddComponent<AudioSource>().clip = Clip("intro", 2);
				// Every .pgn file in the Games folder under Application.dataPath, sorted by path,
				// becomes a TextAsset named by its file name without extension. Directory.GetFiles
				// throws when that folder is missing.
				intro.AddComponent<PlayIntroSound>().players = Directory.GetFiles(Path.Combine(Application.dataPath, "Games"), "*.pgn").OrderBy(f => f)
					.Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
				break;
			case "Game":
				GameObject board = new GameObject("ChessBoard");
				Repo(board);
				ChessManager manager = board.AddComponent<ChessManager>();
				manager.square = square;
				manager.squareSel = squareSel;
				new GameObject("GameGUI").AddComponent<GameGUI>();
				new GameObject("Monitor").AddComponent<GameMonitor>();
				GameObject camera = new GameObject("Main Camera");
				// The camera is tilted 60 degrees about the x axis, and its control targets the
				// board's transform.
				camera.transform.rotation = Quaternion.Euler(60, 0, 0);
				camera.AddComponent<Camera>();
				camera.AddComponent<AudioSource>();
				CameraControl control = camera.AddComponent<CameraControl>();
				control.target = board.transform;
				control.constDegrees = 2;
				control.camSpeed = 90;
				control.check = Clip("check");
				control.checkmate = Clip("checkmate", 1);
				Navigation(true);
				break;
			case "Settings":
				GameObject settings = new GameObject("Settings");
				// Twelve skins, each named by the matching entry of LanguageManager.langNames.
				settings.AddComponent<GUISettingss>().skinFlags = Enumerable.Range(0, 12).Select(i => new GUISkin { name = LanguageManager.langNames[i] }).ToArray();
				settings.GetComponent<GUISettingss>().rendTexture = new RenderTexture();
				settings.AddComponent<GUIQuabetix>();
				GameObject preview = new GameObject("Preview");
				// The preview set sits 30 units along z.
				preview.transform.position = new Vector3(0, 0, 30);
				Repo(preview);
				preview.AddComponent<StyleChanger>();
				Navigation(true);
				break;
			case "Instructions":
				new GameObject("Instructions").AddComponent<GUIInstructions>();
				Navigation(false);
				break;
			case "About":
				new GameObject("About").AddComponent<GUIAbout>();
				Navigation(false);
				break;
		}
	}
}
