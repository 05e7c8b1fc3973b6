/*
 * Checks that the language files cover every text key the source asks for. It also checks that the
 * settings flags change labels, default player names and text alignment, and that the choice holds
 * across a new start. Tests share static game state, so several of them reset statics or
 * preferences before starting the game again.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LanguageTests
{
	[Fact]
	public void EveryLanguageFileHoldsEveryKeyTheSourcePasses()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Chess.csproj"))) root = Path.GetDirectoryName(root);
		string src = Path.Combine(root, "src");
		// Only calls with a literal string argument match, and only files directly in src are
		// read. For GetText("Settings") the key is Settings.
		var keys = Directory.GetFiles(src, "*.cs")
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"LanguageManager\.GetText\(""([^""]+)""\)").Select(m => m.Groups[1].Value))
			.ToHashSet();
		// A known key must be found, or a regex that matched nothing would let every language
		// pass.
		Assert.Contains("Instructions13", keys);
		Assert.Equal(12, LanguageManager.langNames.Length);
		Assert.Equal("Arabic", LanguageManager.langNames[10]);
		foreach (string name in LanguageManager.langNames)
		{
			// The key is the text before the first '=' and the value is everything after it, so
			// values may hold '='. Lines without '=' are skipped.
			var texts = File.ReadAllLines(Path.Combine(src, "Languages", name + ".txt")).Where(l => l.Contains('='))
				.ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
			// A blank value counts as missing; each failure reads as the language name, a colon
			// and the key.
			Assert.Empty(keys.Where(k => !texts.ContainsKey(k) || texts[k].Trim() == "").Select(k => name + ": " + k));
		}
	}

	static string Instructions()
	{
		Play.Do("click " + LanguageManager.GetText("Instructions"));
		// Index 10 is the language asserted as Arabic above, and its text aligns right.
		Assert.Equal(GUISettingss.defaultLanguage == 10 ? TextAnchor.UpperRight : TextAnchor.UpperLeft, GameObject.Find("Instructions").GetComponent<GUIInstructions>().CustomTextBox.alignment);
		string look = Play.Look();
		// Returns the quoted label text that ends just before the line of control 1.
		return look.Substring(0, look.IndexOf("\"\n  1: ")).Split("Label \"")[1];
	}

	[Fact]
	public void AFlagChangesTheTextsAndDefaultNamesAndAStartKeepsIt()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click New Match");
		Play.Do("type " + Play.Index("TextField") + " Ann");
		Play.Do("click French");
		Play.Frames(2);
		Assert.Equal(("Ann", "Joueur 2", "Réglages"), (GUISettingss.player1, GUISettingss.player2, LanguageManager.GetText("Settings")));
		Assert.Contains("Grid \"Charger une partie\"", Play.Look());
		string text = Instructions();
		Assert.Equal(13, text.Split("\n\n").Length);
		Assert.DoesNotMatch(@"Instructions\d", text);
		Play.Do("click Réglages");
		Play.Do("click Arabic");
		Play.Frames(2);
		Assert.Equal("٢ ﺐﻋﻼﻟا", GUISettingss.player2);
		Instructions();
		Play.Do("click " + LanguageManager.GetText("Game"));
		Play.Do("quit");

		// Language 0 is loaded into the statics before the restart, so the Arabic seen next can
		// only come from saved preferences.
		LanguageManager.LoadLanguage(GUISettingss.defaultLanguage = 0).MoveNext();
		Play.Start();
		Assert.Equal((10, "لعبة جديدة"), (GUISettingss.defaultLanguage, LanguageManager.GetText("New Game")));
	}

	[Fact]
	public void InFrenchAPracticeGameOutlivesAVisitToSettings()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click French");
		Play.Do("click Jouer");
		Play.Frames(2);
		Play.Do("drag e2 e4");
		Play.Until(() => GUISettingss.playList.Count == 2 && GUISettingss.chessEngine.IsFinished);
		Play.Do("click Réglages");
		Play.Do("click Jouer");
		Assert.Equal(("WhitePawn", 2), (Play.On("e4"), GUISettingss.playList.Count));
	}

	[Theory]
	[InlineData("ar_EG.UTF-8", "الإعدادات")]
	[InlineData("sv_SE.UTF-8", "Settings")]
	public void AFirstStartTakesTheSystemLanguageWhenItIsOneOfTheTwelve(string lang, string settings)
	{
		string old = Environment.GetEnvironmentVariable("LC_ALL");
		CultureInfo culture = CultureInfo.CurrentCulture;
		Environment.SetEnvironmentVariable("LC_ALL", lang);
		// The culture name takes the first five characters with '_' made '-', so "ar_EG.UTF-8"
		// becomes "ar-EG". Both settings are restored in finally, and the asserts read what the
		// start already fixed.
		CultureInfo.CurrentCulture = new CultureInfo(lang.Substring(0, 5).Replace('_', '-'));
		try
		{
			Play.NewHome();
			Play.Start();
		}
		finally
		{
			Environment.SetEnvironmentVariable("LC_ALL", old);
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(("Game", settings), (Application.loadedLevelName, LanguageManager.GetText("Settings")));
		Assert.Empty(Player.errors);
	}
}
