using System;

	/// <summary>
	/// Time table entry which contains programm name, root scene name and the time at which is supposed to switch to the programm.
	/// </summary>
	public class TimeTableEntry : IEquatable<TimeTableEntry>
	{
		/// <summary>
		/// TimeTableEntry constructor.
		/// </summary>
		/// <param name="programName">Programm name.</param>
		/// <param name="rootSceneName">Root scene name.</param>
		/// <param name="startDateTime">Start date time.</param>
		/// <param name="endingLevel">Ending level.</param>
		public TimeTableEntry(string programName, string rootSceneName, DateTime startDateTime, int endingLevel) 
		{
			_programName = programName;
			_rootSceneName = rootSceneName;
			_startDateTime = startDateTime;
			_endingLevel = endingLevel;
		}

		/// <summary>
		/// TimeTableEntry constructor.
		/// </summary>
		/// <param name="programName">Programm name.</param>
		/// <param name="rootSceneName">Root scene name.</param>
		/// <param name="endingLevel">Ending level.</param>
		public TimeTableEntry(string programName, string rootSceneName, int endingLevel) 
		{
			_programName = programName;
			_rootSceneName = rootSceneName;
			_endingLevel = endingLevel;
			//set startDateTime to now
			_startDateTime = DateTime.Now;
		}

		/// <summary>
		/// Gets the start time.
		/// </summary>
		/// <returns>The start time.</returns>
		public DateTime GetStartTime() 
		{
			return _startDateTime;
		}

		/// <summary>
		/// Gets the programm name.
		/// </summary>
		/// <returns>The programm name.</returns>
		public string GetProgrammName() 
		{
			return _programName;
		}

		/// <summary>
		/// Gets the root scene name.
		/// </summary>
		/// <returns>The root scene name.</returns>
		public string GetRootSceneName()
		{
			return _rootSceneName;
		}

		/// <summary>
		/// Gets the ending level.
		/// </summary>
		/// <returns>The ending level.</returns>
		public int GetEndingLevel()
		{
			return _endingLevel;
		}
		
		/// <summary>
		/// Equality ignores start time and ending level, so two entries for the same program and
		/// root scene at different times are equal.
		/// </summary>
		public bool Equals(TimeTableEntry other)
		{
			bool isEqual = false;

			// A null argument is never equal.
			if(other != null) {
				isEqual = (_programName == other._programName && _rootSceneName == other._rootSceneName);
			}

			return isEqual;
		}

		
		//Data


		private string _programName;
		private string _rootSceneName;
		private DateTime _startDateTime;
		/// <summary>
		/// The constructors always overwrite this value.
		/// </summary>
		private int _endingLevel = 0;
	}
