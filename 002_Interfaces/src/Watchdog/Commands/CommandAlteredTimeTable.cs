/*
 * Passes a timetable name, or null, straight to the TimeTableManager instance captured at
 * construction to update the timetable.
 */
namespace Watchdog.Commands
{
	public class CommandAlteredTimeTable : WatchdogCommand
	{
		private TimeTableManager _timeTableManager;

		public CommandAlteredTimeTable ()
		{
			_timeTableManager = TimeTableManager.GetInstance ();
		}

		public void Execute (string timetable = null)
		{
			_timeTableManager.UpdateTimeTable (timetable);
		}
	}
}
