using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

// Saved games: one PGN file a name in the games folder that PlayIntroSound computes.
public class PlayStorage
{
	public string player1, player2;
	public int round = 1;
	public string[] playlist;

	public PlayStorage()
	{
	}

	public PlayStorage(string state, string[] sanMoves, bool againstComputer, string myColor, bool whiteToMove, sbyte passantSquare, int idleMoveCounter, int moveNumber)
	{
		// The PGN needs only the moves and the names; the rest of the state is not kept.
		playlist = sanMoves;
	}

	static string PathOf(string fileName)
	{
		return PlayIntroSound.filesPath + "/" + fileName + ".pgn";
	}

	static string Tag(string name, string value)
	{
		return "[" + name + " \"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"]\n";
	}

	// Appends the game: the seven-tag roster, a blank line, the movetext wrapped before 80 columns.
	public void SaveGameState(string fileName)
	{
		string text = Tag("Event", "Chess") + Tag("Site", "?") + Tag("Date", DateTime.Now.ToString("yyyy.MM.dd")) + Tag("Round", round.ToString()) +
			Tag("White", player1) + Tag("Black", player2) + Tag("Result", "*") + "\n";
		string line = string.Empty;
		for (int i = 0; i <= playlist.Length; i++)
		{
			string token = i == playlist.Length ? "*" : (i % 2 == 0 ? (i / 2 + 1) + ". " : string.Empty) + playlist[i];
			if (line.Length + token.Length >= 80)
			{
				text += line.TrimEnd() + "\n";
				line = string.Empty;
			}
			line += token + " ";
		}
		File.AppendAllText(PathOf(fileName), text + line.TrimEnd() + "\n\n");
	}

	// Each game's tags by name; its movetext under "". A tag line after movetext, or a repeated tag, starts a new game.
	static List<Dictionary<string, string>> ReadGames(string fileName)
	{
		List<Dictionary<string, string>> games = new List<Dictionary<string, string>>();
		Dictionary<string, string> game = null;
		foreach (string raw in File.ReadAllLines(PathOf(fileName)))
		{
			string line = raw.Trim();
			Match tag = Regex.Match(line, "^\\[(\\w+)\\s+\"(.*)\"\\s*\\]$");
			if (tag.Success)
			{
				if (game == null || game[""] != string.Empty || game.ContainsKey(tag.Groups[1].Value))
					games.Add(game = new Dictionary<string, string> { { "", string.Empty } });
				game[tag.Groups[1].Value] = Regex.Replace(tag.Groups[2].Value, "\\\\(.)", "$1");
			}
			else if (line != string.Empty)
				game[""] += line + "\n";
		}
		return games;
	}

	static string Get(Dictionary<string, string> game, string name)
	{
		string value;
		return game.TryGetValue(name, out value) ? value : "?";
	}

	// "White - Black, Event Year" for each game of the file.
	public string[] LoadGameList(string fileName)
	{
		List<string> names = new List<string>();
		foreach (Dictionary<string, string> game in ReadGames(fileName))
			names.Add(Get(game, "White") + " - " + Get(game, "Black") + ", " + Get(game, "Event") + " " + Get(game, "Date").Split('.')[0]);
		return names.ToArray();
	}

	// Reads game number index of the file; a missing file or game throws.
	public void LoadGameState(string fileName, string gameName, int index)
	{
		Dictionary<string, string> game = ReadGames(fileName)[index];
		player1 = Get(game, "White");
		player2 = Get(game, "Black");
		if (!int.TryParse(Get(game, "Round"), out round))
			round = 1;
		// Drops comments, variations (innermost first), NAGs, move numbers and the result.
		string moves = Regex.Replace(game[""], "\\{[^}]*\\}|;[^\n]*", " ");
		while (Regex.IsMatch(moves, "\\([^()]*\\)"))
			moves = Regex.Replace(moves, "\\([^()]*\\)", " ");
		moves = Regex.Replace(moves, "\\$\\d+|\\d+\\.+", " ");
		List<string> san = new List<string>();
		foreach (string token in moves.Split(new char[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			if (token != "1-0" && token != "0-1" && token != "1/2-1/2" && token != "*")
				san.Add(token);
		playlist = san.ToArray();
	}

	// The names of the PGN files in the games folder, sorted; null while there is no folder.
	public static string[] GetGameList()
	{
		if (!Directory.Exists(PlayIntroSound.filesPath))
			return null;
		string[] names = Directory.GetFiles(PlayIntroSound.filesPath, "*.pgn");
		for (int i = 0; i < names.Length; i++)
			names[i] = Path.GetFileNameWithoutExtension(names[i]);
		Array.Sort(names, StringComparer.OrdinalIgnoreCase);
		return names;
	}
}
