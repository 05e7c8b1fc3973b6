// Stand-in for the Boo runtime that UnityScript compiles against (not the real library): the members the game calls.
using System.Diagnostics;

namespace Boo.Lang
{
	public static class Builtins
	{
		/// Runs a program and returns what it printed.
		public static string shell(string filename, string arguments)
		{
			using (Process p = Process.Start(new ProcessStartInfo(filename, arguments) { RedirectStandardOutput = true }))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}
	}
}
