using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LanguageTests
{
	[Fact]
	public void EveryLanguageFileHoldsEveryKeyTheSourcePasses()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Chess.csproj"))) root = Path.GetDirectoryName(root);
		string src = Path.Combine(root, "src");
		var keys = Directory.GetFiles(src, "*.cs")
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"LanguageManager\.GetText\(""([^""]+)""\)").Select(m => m.Groups[1].Value))
			.ToHashSet();
		Assert.Contains("Instructions13", keys);
		Assert.Equal(12, LanguageManager.langNames.Length);
		Assert.Equal("Arabic", LanguageManager.langNames[10]);
		foreach (string name in LanguageManager.langNames)
		{
			var texts = File.ReadAllLines(Path.Combine(src, "Languages", name + ".txt")).Where(l => l.Contains('='))
				.ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
			Assert.Empty(keys.Where(k => !texts.ContainsKey(k) || texts[k].Trim() == "").Select(k => name + ": " + k));
		}
	}
}
