using System.Linq;
using System.Net.NetworkInformation;

public class MacFinder
{
	/// <summary>
	/// This machine's MAC addresses in upper-case hex ("001A2B3C4D5E"), compared with what a licence server answers.
	/// </summary>
	public static string[] GetMacAddress()
	{
		return NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).Where(a => a != string.Empty).ToArray();
	}
}
