/*
 * Starts the game in fresh home folders and checks that the Game scene shows a full board and that
 * the navigation buttons open each scene. It also checks that settings survive a quit and a new
 * start, and that a key code which does not unlock keeps the game locked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheStartReachesTheGameAndTheNavigationBarOpensEachScene()
	{
		Play.NewHome();
		Play.Start();
		Play.Frames(5);
		string look = Play.Look();
		Assert.Equal("Game", Application.loadedLevelName);
		// Each square is listed as a line of two spaces, a file letter, a rank digit and an
		// opening parenthesis.
		Assert.Equal(64, look.Split('\n').Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^  [a-h][1-8] \(")));
		Assert.Equal(32, Play.Pieces().Length);
		Assert.Equal("WhiteKing", Play.On("e1"));
		Assert.Equal("BlackQueen", Play.On("d8"));
		foreach (string scene in new[] { "Settings", "Instructions", "About" })
		{
			Play.Do("click " + scene);
			Assert.Equal(scene, Application.loadedLevelName);
			Play.Do("click Game");
			Assert.Equal("Game", Application.loadedLevelName);
		}
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PreferencesAreKeptAcrossAQuitAndANewStart()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click Piece Set");
		Play.Do("click Board");
		Play.Do("click Advanced");
		Play.Do("click Drag and Drop");
		Play.Do("type " + Play.Index("TextField") + " Ann");
		Play.Do("slide " + Play.Index("Slider") + " 0.25");
		Play.Do("click Game");
		Play.Do("quit");
		Assert.True(Player.quitting);

		// Overwriting the statics with other values proves that the values seen after the new
		// start come from saved preferences.
		GUISettingss.selectionSet = GUISettingss.selectionBoard = GUISettingss.selectionLevel = 0;
		GUISettingss.player1 = "x";
		GUISettingss.useDragDrop = true;
		GUISettingss.volumeFX = 1;
		Play.Start();
		Assert.Equal((3, 3, 2, false, "Ann", 0.25f), (GUISettingss.selectionSet, GUISettingss.selectionBoard, GUISettingss.selectionLevel, GUISettingss.useDragDrop, GUISettingss.player1, GUISettingss.volumeFX));
	}

	[Fact]
	public void AStoredEmailWithAWrongKeyCodeLeavesTheGameLocked()
	{
		Play.NewHome();
		PlayerPrefs.SetString("Email", "someone@example.com");
		PlayerPrefs.SetString("KeyCode", "0000000000000000");
		Player.sceneBuilder = Scenes.Build;
		Player.Reset("Intro");
		Play.Until(() => Play.Look().Contains(LanguageManager.GetText("IntroEmailKeyCode")));
		Assert.False(GUIAbout.unlocked);

		// A store build (TresDm) whose intro ends locked leads to About instead of the game.
		Play.Start(scene =>
		{
			Scenes.Build(scene);
			// Each scene is built as usual; only the Intro scene then gets the store setting.
			if (scene == "Intro") ((PlayIntroSound)GameObject.Find("Intro").GetComponent(typeof(PlayIntroSound))).appStore = AppStore.TresDm;
		});
		Assert.Equal("About", Application.loadedLevelName);
		Assert.False(GUIAbout.unlocked);
	}
}
