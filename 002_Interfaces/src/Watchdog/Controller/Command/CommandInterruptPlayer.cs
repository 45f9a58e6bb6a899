/*
 * Supplies a lazily created shared CommandInterruptPlayer, set up inactive with execution level
 * -1.
 */
using UnityEngine;

namespace Watchdog.Controller.Command
{
    public class CommandInterruptPlayer: WatchdogCommand
    {

        static private CommandInterruptPlayer _instance;

        public CommandInterruptPlayer ()
        {
            _ExecutionLevel = -1;
            _IsActive = false;
        }


        static public CommandInterruptPlayer Instance
        {
            get{
                // Created on first access and reused afterwards; the public constructor can still
                // make separate instances.
                if (_instance == null)
                {
                    _instance = new CommandInterruptPlayer();
                }
                return _instance;
            }
        }


    }
}
