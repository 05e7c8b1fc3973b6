// Stand-in for the Boo runtime that UnityScript compiles against (not the real library): the members the game calls.
using System.Diagnostics;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool EqualityOperator(object a, object b) => Equals(a, b);
		public static string op_Addition(string a, string b) => a + b;
		public static bool ToBool(object o) => o is bool b ? b : o != null;
	}
}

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
