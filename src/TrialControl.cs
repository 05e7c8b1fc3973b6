/// <summary>
/// The number of full moves of the game in progress, kept by GameMonitor.UpdatePrintedList.
/// </summary>
public class TrialControl
{
	public static int movescounter;
}
