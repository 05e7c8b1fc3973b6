using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The game's texts in the chosen language, read from Languages/(name).txt in the game's folder.
/// One entry a line, "Key=Text": the key is everything before the first '=', and "\n" in the text
/// stands for a line break.
/// </summary>
public class LanguageManager
{
	// Spelled as Unity's SystemLanguage names, so PlayIntroSound can match the system language.
	public static string[] langNames = { "English","Spanish","French","German","Italian","Portuguese","Russian","Chinese","Japanese","Korean","Arabic","Hindi" };
	
	// False until a language has been loaded; the intro waits for it.
	public static bool allDone;
	
	private static Dictionary<string, string> texts = new Dictionary<string, string>();
	
	public static IEnumerator LoadLanguage(int index)
	{
		texts.Clear();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "Languages", langNames[index] + ".txt"), Encoding.UTF8))
		{
			int i = line.IndexOf('=');
			if (i > 0) texts[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
		}
		allDone = true;
		yield break;
	}
	
	// A key with no loaded text shows as itself.
	public static string GetText(string key)
	{
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
