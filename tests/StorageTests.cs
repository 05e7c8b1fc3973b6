/*
 * Saves matches through the save dialog, reads them back through the Load Match lists, and feeds
 * the PGN reader a file built by hand. Load Match first lists files, then a chosen file's games.
 * Choosing a game loads it into the Game scene, while a game that fails to load leaves Settings
 * showing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StorageTests
{
	// The buttons of the Load Match list (files, or a file's games), between its frame and the language flags.
	static string[] List() => Play.Look().Split('\n').SkipWhile(l => !l.EndsWith("Label \"\"")).TakeWhile(l => !l.Contains("Grid"))
		.Where(l => l.Contains("Button")).Select(l => l.Split('"')[1]).ToArray();

	/// <summary>
	/// Takes a file name without its .pgn extension, as the list shows it.
	/// </summary>
	static void LoadMatch(string file)
	{
		Play.Do("click Settings");
		Play.Do("click Load Match");
		Play.Do("click " + file);
	}

	[Fact]
	public void ASavedMatchLoadsBackWithItsNamesAndMoves()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click New Match");
		Play.Do("type " + Play.Index("TextField") + " Ann");
		Play.Do("type " + Play.Index("TextField", 1) + " Bob");
		Play.Do("click Game");
		Play.Frames(2);
		Play.Do("drag e2 e4");
		Play.Until(() => GUISettingss.playList.Count == 1);
		Play.Do("drag e7 e5");
		Play.Until(() => GUISettingss.playList.Count == 2);
		// The save dialog offers player 1's name, and the file is named after it.
		string file = Path.Combine(PlayIntroSound.filesPath, "Ann.pgn");
		Play.Do("key ctrl+s");
		Assert.Contains("TextField \"Ann\"", Play.Look());
		Play.Do("click Cancel");
		Assert.DoesNotContain("Save Game", Play.Look());
		Assert.False(File.Exists(file));
		// Saving twice under one name adds a second game to the same file, as the list of two
		// games below shows.
		for (int i = 0; i < 2; i++)
		{
			Play.Do("key ctrl+s");
			Play.Do("click Save");
		}
		Assert.DoesNotContain("Save Game", Play.Look());
		string pgn = File.ReadAllText(file);
		Assert.Contains("[White \"Ann\"]\n[Black \"Bob\"]\n", pgn);
		Assert.EndsWith("\n\n1. e4 e5 *\n\n", pgn);

		LoadMatch("Ann");
		// Only the first 21 characters of each entry are compared.
		Assert.Equal(new[] { "1 - Ann - Bob, Chess ", "2 - Ann - Bob, Chess " }, List().Select(g => g.Substring(0, 21)));
		Play.Do("click " + List()[1]);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(("Ann", "Bob"), (GUISettingss.player1, GUISettingss.player2));
		Assert.Equal(("WhitePawn", "BlackPawn", null), (Play.On("e4"), Play.On("e5"), Play.On("e7")));
		Assert.Contains("1.  \te4 e5", Play.Look());
		Play.Do("click Prev");
		Play.Until(() => Play.On("e7") == "BlackPawn");
		// One step back leaves only the first move in the list.
		Assert.Equal(new[] { "e4" }, GUISettingss.sanPlayList.ToBuiltin(typeof(string)) as string[]);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void TheFamousFilesAreListedAndTheOperaGameLoadsToItsMate()
	{
		Play.NewHome();
		Play.Start();
		LoadMatch("Anderssen");
		Assert.Equal(new[] { "1 - Anderssen - Kieseritzky, London 1851", "2 - Anderssen - Dufresne, Berlin 1852" }, List());
		Play.Do("click Load Match");
		Assert.Equal(new[] { "Anderssen", "Fischer", "Kasparov", "Morphy" }, List());
		Play.Do("click Morphy");
		Play.Do("click 1 - Morphy - Duke Karl / Count Isouard, Paris 1858");
		Assert.Equal(20, Play.Pieces().Length);
		Assert.Equal(new[] { "WhiteKing", "WhiteRook", "WhiteBishop", "BlackKnight", "BlackQueen", "BlackKing" },
			new[] { "c1", "d8", "g5", "b8", "e6", "e8" }.Select(Play.On));
		// Index 32 is the 33rd half-move, the mating one.
		Assert.Equal("Rd8#", GUISettingss.sanPlayList[32]);
	}

	[Fact]
	public void AFileThatCannotBeReadLeavesSettingsAsItWas()
	{
		Play.NewHome();
		Play.Start();
		// Bad.pgn holds no game; Wrong.pgn has a game whose second move repeats e4, which cannot
		// be played.
		File.WriteAllText(Path.Combine(PlayIntroSound.filesPath, "Bad.pgn"), "not a game\n");
		File.WriteAllText(Path.Combine(PlayIntroSound.filesPath, "Wrong.pgn"), "[White \"X\"]\n\n1. e4 e4 *\n");
		LoadMatch("Bad");
		// After choosing Bad, the file list is still shown.
		Assert.Contains("Bad", List());
		Play.Do("click Wrong");
		Play.Do("click " + List()[0]);
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.Equal((0, 1, 0), (GUISettingss.sanPlayList.Count, GUISettingss.chessEngine.GetPieceAt(4, 1), GUISettingss.chessEngine.GetPieceAt(4, 3)));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PlayingDarkInFrenchSavesUnderThePlayersName()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click French");
		Play.Do("type " + Play.Index("TextField") + " Ann");
		Play.Do("click Foncées");
		Play.Do("click Jouer");
		Play.Do("key ctrl+s");
		Assert.Contains("TextField \"Ann\"", Play.Look());
		// With the dark pieces chosen, the computer's French name becomes player 1 and Ann player
		// 2, yet the dialog still offers Ann.
		Assert.Equal(("Ordinateur", "Ann"), (GUISettingss.player1, GUISettingss.player2));
	}

	[Fact]
	public void TheReaderKeepsTheMovesAndDropsCommentsVariationsNumbersAndResults()
	{
		Play.NewHome();
		// No start ran, so the files path is set by hand.
		PlayIntroSound.filesPath = System.Environment.GetEnvironmentVariable("HOME");
		// The text mixes tags with escaped quotes, brace and semicolon comments, nested
		// variations, a numeric annotation, move numbers and a result. A second game follows with
		// one tag.
		File.WriteAllText(Path.Combine(PlayIntroSound.filesPath, "x.pgn"), "[Event \"A\"]\n[White \"W \\\"1\\\"\"]\n[Round \"3\"]\n\n"
			+ "1. e4 {best (by test)} e5 $1 2. Nf3 (2. f4 exf4 (2... d5)) 2... Nc6 ; a note\n3.Bb5 a6!? 1/2-1/2\n\n[Event \"B\"]\n\n1. d4 *\n");
		PlayStorage storage = new PlayStorage();
		// Missing tags show as "?", and the escaped quotes in a tag come back unescaped.
		Assert.Equal(new[] { "W \"1\" - ?, A ?", "? - ?, B ?" }, storage.LoadGameList("x"));
		storage.LoadGameState("x", null, 0);
		Assert.Equal(new[] { "e4", "e5", "Nf3", "Nc6", "Bb5", "a6!?" }, storage.playlist);
		Assert.Equal(("W \"1\"", "?", 3), (storage.player1, storage.player2, storage.round));
		// Game index 2 is past the file's two games.
		Assert.ThrowsAny<System.Exception>(() => storage.LoadGameState("x", null, 2));
	}
}
