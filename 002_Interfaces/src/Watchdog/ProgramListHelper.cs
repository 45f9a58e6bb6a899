/*
 * Lists the programs found in the outbox directory: a top-level folder counts as a program only
 * when it holds a subfolder with the same name, and folders named "uWebKit" or starting with "_"
 * are skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Networking.PCP.Messages;

namespace Watchdog
{
	public static class ProgramListHelper
	{
		public static ProgramStruct[] GetPlayerProgramList ()
		{
			var directory = new DirectoryInfo(Guard.OutboxDirectory);
			if (!directory.Exists) 
			{
				// Callers get null here, not an empty array, when the outbox directory is missing.
				return null;
			}

			var programList = new List<ProgramStruct>();

			var directories = directory.GetDirectories("*", SearchOption.TopDirectoryOnly);

			foreach (var d in directories)
			{
				if (d.Name == "uWebKit")
				{
					continue;
				}

				if (d.Name.StartsWith("_"))
				{
					continue;
				}

				var subDirectories = d.GetDirectories("*", SearchOption.TopDirectoryOnly);

				foreach (var subD in subDirectories)
				{
					if (subD.Name == d.Name)
					{
						programList.Add(new ProgramStruct(d.Name));
						break;
					}
				}
			}

			return programList.ToArray();
		}
	}
}
