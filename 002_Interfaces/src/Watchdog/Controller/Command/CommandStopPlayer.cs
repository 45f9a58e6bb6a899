/*
 * Same lazily created shared-instance pattern for CommandStopPlayer, which also starts inactive at
 * execution level -1.
 */
using UnityEngine;

namespace Watchdog.Controller.Command
{
	public class CommandStopPlayer: WatchdogCommand
	{

        static private CommandStopPlayer _instance;

        public CommandStopPlayer ()
		{
			_ExecutionLevel = -1;
			_IsActive = false;
		}


        static public CommandStopPlayer Instance
        {
            get{
                // Only the first Instance read constructs; later reads return the cached object.
                if (_instance == null)
                {
                    _instance = new CommandStopPlayer();
                }
                return _instance;
            }
        }


	}
}
